/*
 * Static helpers that normalise field contents across every form of every available collection.
 * The target fields are named in comma- or semicolon-separated lists read from the config.
 * AddDotInDateFields strips dots and commas and rewrites eight-character values as two.two.four
 * characters. RemoveLeadingZero trims zeros from the front, and CheckWrongValueForExport flags any
 * value holding an asterisk.
 */
namespace CALLAREL.eFlow.Alvenix
{
   using System;
   using System.Linq;

   using TiS.Core.eFlowAPI;
   using CALLAREL.eFlow.ValidationUtility;

    public static class Common
    {

      public static bool CheckWrongValueForExport(String value)
      {
         if (value.Contains('*'))
         {
            return true;
         }
         return false;
      }

        public static void AddDotInDateFields(ITisClientServicesModule oCSM)
        {
           // Names must match field names exactly and case-sensitively, so a space left after a
           // separator, as in "A, B", keeps " B" from matching.
           var filtr = CALLARELConfig.GetParamFromConfig("FieldsAddDotInDate", new CALLARELConfigConstants()).Split(new[] { ',', ';' });
           var fields = from ITisCollectionData collection in oCSM.Dynamic.AvailableCollections
                        from ITisFormData form in collection.Forms
                        from ITisFieldData field in form.Fields
                        where filtr.Contains(field.Name)
                        select field;

            foreach(ITisFieldData field in fields)
            {
               // The separators are removed before the length test, so a value that is then
               // skipped still keeps its stripped form, e.g. "1.2.2020" stays as "122020".
               field.Contents = field.Contents.Replace(".", string.Empty);
               field.Contents = field.Contents.Replace(",", string.Empty);
               if (field.Contents.Length != 8)
                  continue;

               // E.g. "01022020" becomes "01.02.2020".
               field.Contents = string.Format("{0}.{1}.{2}"
                  , field.Contents.Substring(0, 2)
                  , field.Contents.Substring(2, 2)
                  , field.Contents.Substring(4, 4));
            }
        }

      public static void RemoveLeadingZero(ITisClientServicesModule oCSM)
        {
      
         var filtr = CALLARELConfig.GetParamFromConfig("RemoveLeadingZero", new CALLARELConfigConstants()).Split(new char[] { ',', ';' });

            var fields = from ITisCollectionData collection in oCSM.Dynamic.AvailableCollections
                         from ITisFormData form in collection.Forms
                         from ITisFieldData field in form.Fields
                         where filtr.Contains(field.Name)
                         select field;
            foreach (ITisFieldData field in fields)
            {
               // A value made only of zeros trims to an empty string.
               field.Contents = field.Contents.TrimStart(new char[] { '0' });
            }

        }
    }
}
