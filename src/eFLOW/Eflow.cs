using System.Collections.Generic;
using TiS.Core.eFlowAPI;

namespace eFLOW
{
   /// <summary>
   /// Remembers for each field whether a validation function ran on it, and gives the operator
   /// validation messages.
   /// </summary>
   public class Eflow
   {
      private static readonly HashSet<ITisFieldData> validatedFields = new HashSet<ITisFieldData>();

      public static void SetLastValidatedFieldStatus(ITisFieldData oFieldData, bool wasRun)
      {
         if (wasRun)
            validatedFields.Add(oFieldData);
         else
            validatedFields.Remove(oFieldData);
      }

      public static bool ValidationFunctionWasRun(ITisFieldData oFieldData)
      {
         return validatedFields.Contains(oFieldData);
      }

      /// <summary>
      /// The message goes to the InvalidMessage parameter of the field's first linked rule, which
      /// the station shows when the validation fails.
      /// </summary>
      public void ShowMessage(ITisClientServicesModule oCSM, ITisFieldData oFieldData, string message, int messageType)
      {
         oFieldData.SetupField.get_LinkedRuleByIndex(0).SetParameter("InvalidMessage", message);
      }
   }
}
