using CALLAREL.eFlow.ValidationUtility;

namespace CALLAREL.eFlow.Alvenix
{
   /// <summary>
   /// Konstanty pro nacitani konfigurace CALLARELConfig a pro kontrolu SoftCheck.
   /// </summary>
   public class CALLARELConfigConstants : ISCSConfigConstants, ISoftCheckConstants
   {
      #region ISCSConfigConstants Members
      /// <summary>
      /// Name of the configuration file read by CALLARELConfig, for example for the ListEFI
      /// templates in DualMatch.
      /// </summary>
      public string GetConfigFileName()
      {
         return "CALLARELConfig.Alvenix.config";
      }

      #endregion

      #region ISoftCheckConstants Members

      /// <summary>
      /// Returns 3 as the maximum number of errors for soft checks.
      /// </summary>
      public int GetMaxErrors()
      {
         return 3;
      }

      #endregion
   }
}
