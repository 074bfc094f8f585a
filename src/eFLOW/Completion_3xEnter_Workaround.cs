using System.Collections.Generic;
using TiS.Core.eFlowAPI;
using System.Windows.Forms;
using TiS.DataEntry.DataAccess.Interfaces;
using TiS.DataEntry;
using TiS.DataEntry.ApplicationServices;

namespace eFLOW
{
   public class Completion_3xEnter_Workaround
   {
      /// <summary>
      /// Attaches the enter and exiting handlers only to the first field that has setup parameters,
      /// because of the break; fields with null parameters are skipped.
      /// </summary>
      public static void SetFields(ITisClientServicesModule oCSM, string flowName)
      {
         for (int i = 0; i < oCSM.Setup.Flows[flowName].NumberOfFields; i++)
         {
            ITisFieldParams p = oCSM.Setup.Flows[flowName].get_FieldByIndex((short)i);
            if (p == null) continue;
            p.EventFirer.OnExiting += new TisFieldOnExitingDelegate(Completion_3xEnter_Workaround_OnExiting);
            p.EventFirer.OnEnter += new TisFieldDelegate(Completion_3xEnter_Workaround_OnEnter);
            break;
         }
      }
      /// <summary>
      /// Vyvolano pri zadani noveho pole. Vynulovani contolleru na provereni hodnot 
      /// </summary>
      /// <param name="oCSM"></param>
      /// <param name="oFieldData"></param>
      /// <param name="sFieldValue"></param>
      protected static void Completion_3xEnter_Workaround_OnEnter(ITisClientServicesModule oCSM, ITisFieldData oFieldData, string sFieldValue)
      {

         // Entering a field discards the collected soft-check results, so each field starts with
         // an empty list.
         CheckProvider.softChecker = new List<TestField>();
      }
      /// <summary>
      /// Vyvolano pri opousteni pole. Je-li poslednim zadavanim polem pole ktere nema primou validacni fci,
      /// nebude aktivovan KeyUp a nebudou se validovat pole v api.
      /// Metodou se presune validace do sekce zadavani hodnot.
      /// </summary>
      /// <param name="oCSM"></param>
      /// <param name="oFieldData"></param>
      /// <param name="bCancel"></param>
      protected static void Completion_3xEnter_Workaround_OnExiting(ITisClientServicesModule oCSM, ITisFieldData oFieldData, ref bool bCancel)
      {
         // When no validation function has run on the field, the field currently held by the
         // station state is marked not validated, so validation runs again on the next data entry.
         if (!Eflow.ValidationFunctionWasRun(oFieldData))
         {
            SetForceFieldValidation(oFieldData.ParentForm.Name, oFieldData.ParentFieldGroup.FieldGroupType, oFieldData.Name);
         }
         Eflow.SetLastValidatedFieldStatus(oFieldData, false);
      }
      /// <summary>
      /// vynuceni validace pole pri dalsim zadani hodnot
      /// </summary>
      /// <param name="sFormName"></param>
      /// <param name="sFieldGroupName"></param>
      /// <param name="sFieldName"></param>
      protected static void SetForceFieldValidation(string sFormName, string sFieldGroupName, string sFieldName)
      {
         // The name parameters are not used; the target is the field currently held by the station
         // state.
         StationDataState state = StationCreator.SingletonInstance.State;
         IValidatable validatable = state.Field as IValidatable;
         validatable.ValidStatus = ValidStatus.NotDone;
      }
   }
}
