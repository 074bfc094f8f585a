using System.Collections.Generic;
using System.Data;

using CALLAREL.eFlow.ValidationUtility;

namespace CALLAREL.eFlow.ValidationUtility
{
  public static class DefConfig
  {
    public static Dictionary<string, CALLARELFormConfigReader> formConfigReaders = new Dictionary<string, CALLARELFormConfigReader>();

    public static void Initialize(string path, string formType)
    {
      // Example: path "C:\cfg" and form type "A" give "C:\cfg\Form_A.xls.xml".
      string pathToConfig = path + "\\Form_" + formType + ".xls" + ".xml";

      // Each form type is loaded once; a later Initialize with a different path is ignored.
      if (!formConfigReaders.ContainsKey(formType))
      {
        formConfigReaders.Add(formType, new CALLARELFormConfigReader(pathToConfig, true));
      }
    }

    /// <summary>
    /// Metoda najde definici fieldu k prislusnemu form type a nasledne z tohoto mista nacte
    /// prislusny sloupec (columnName) 
    /// </summary>
    /// <param name="formType">Form type</param>
    /// <param name="columnName">parametr/sloupec v ramci def xml definice</param>
    /// <param name="fieldName">Field Name</param>
    /// <returns>Vraci obsah definice pro dany parametr</returns>
    public static string GetConfigValue(string formType, string columnName, string fieldName)
    {
      // Returns null for a form type that was never initialized, and callers treat that as missing
      // config.
      if (!formConfigReaders.ContainsKey(formType))
        return null;
      return formConfigReaders[formType].GetFieldValue(columnName, fieldName, true);
    }

    public static string[] GetFieldNames(string formType)
    {
      if (!formConfigReaders.ContainsKey(formType))
        return null;
      return formConfigReaders[formType].GetFieldNames();
    }
  }
}
