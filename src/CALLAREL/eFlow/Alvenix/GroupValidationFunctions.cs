using System;
using TiS.Core.eFlowAPI;
using TiS.Core.eFlowAPI.Events;
using TiS.Core.eFlowAPI.Events.Definitions;

namespace CALLAREL.eFlow.Alvenix
{
	/// <summary>
	/// Tato c# tída slouží pro implementaci uživatelem definovaných validaèních funkcí, které
	/// jsou externì vyvolány s omezeným množstvím eFLOW objektù jako parametry (mensí množství eFLOW objektù) - proti tøídì ValidationFunctions, která má vìtší množství eFLOW objektù pøipraveno.
	/// </summary>
	public class GroupValidationFunctions: FieldGroupVFunctionAdapter
	{
      /// <summary>
      /// A checkbox group is valid only when every field holds "0" or "1" and exactly one of them
      /// is "1"; a result of 1 means invalid.
      /// </summary>
      public virtual void CheckOMRGroup(ITisClientServicesModule csm, ITisFieldGroupData fieldGroupData, ref Int32 validateResult)
      {
         Int32 vysledek = 0;
         bool nalezena = false;
         foreach (ITisFieldData poleData in fieldGroupData.LinkedFields)
         {
            if (poleData.Contents != "0" && poleData.Contents != "1")
            {
               // Any value other than 0 or 1 ends the check right away and names that field in the
               // message.
               fieldGroupData.SetupFieldGroup.get_LinkedRuleByIndex(0).SetParameter("InvalidMessage", string.Format("V poli {0} je neplatná hodnota. Povolené jsou pouze 0 a 1", poleData.Name));
               validateResult = 1;
               return;
            }
            if (poleData.Contents == "1")
            {
               if (nalezena)
               {
                  // A second "1" makes the group invalid, and the scan stops there.
                  vysledek = 1;
                  break;
               }
               nalezena = true;
            }
         }
         if (!nalezena) vysledek = 1;
         // The generic message is set even when the group is valid, replacing any earlier message
         // about a specific field.
         fieldGroupData.SetupFieldGroup.get_LinkedRuleByIndex(0).SetParameter("InvalidMessage", "Ve skupině musí byt vybraná pravě jedná hodnota.");

         validateResult = vysledek;
      }
	}
}
