/*
 * Runs as an eFlow free-process event handler that, just before collections are put, normalizes
 * field contents across every form of every available collection and then routes each collection
 * to the "Tile" station. Each step walks all collections, forms and fields, picks fields either by
 * a configured name list or by a substring of the field name, and rewrites their Contents in
 * place. OnPrePutCollections calls the steps in a fixed order, and the configured lists are read
 * from CALLARELConfig on every call.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using TiS.Core.eFlowAPI.Events;
using TiS.Core.eFlowAPI;

namespace CALLAREL.eFlow.Alvenix
{
    public class Processing : EventsAdapterFreeProcess
    {
        #region FreedomDocType
        /// <summary>
        /// For freedom mail docs (not of type 5A, 5B, 5C). 
        /// PIN must be scanned instead of manual input.
        /// </summary>
        private Regex FreedomDocType = new Regex(@"^3[78]\d{3}\w{1}");
        #endregion

        /// <summary>
        /// Selects fields whose name contains "EvidencniCislo" and whose parent page has a
        /// documentType user tag matching FreedomDocType. The tag is read for every field with such
        /// a name.
        /// </summary>
        private bool isEvidencniCisloOnFreedomPage(ITisFieldData field) => field.Name.Contains("EvidencniCislo") && FreedomDocType.IsMatch(field.ParentPage.NamedUserTags["documentType"]);

        /// <summary>
        /// Calls the core's version of the method.
        /// </summary>
        /// <param name="oCSM"></param>
        /// <param name="bCanPut"></param>
        [DllImport("eFlowOcrFree.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "OnPrePutCollections")]
        public static extern void OnCorePrePutCollections(ITisClientServicesModule oCSM, ref bool bCanPut);

        private void addDotInTitleFields(ITisClientServicesModule oCSM)
        {
            // The config value is split on commas and semicolons. Field names must then match an
            // entry exactly, because spaces around entries are not trimmed.
            String[] filtr = CALLAREL.eFlow.ValidationUtility.CALLARELConfig.GetParamFromConfig("FieldsAddDotInTitle", new CALLARELConfigConstants()).Split(new char[] { ',', ';' });

            // Fields are gathered into an array for each collection before any Contents are
            // changed.
            var fields = oCSM.Dynamic.AvailableCollections.Cast<ITisCollectionData>().SelectMany(collection => collection.Forms.Cast<ITisFormData>().SelectMany(form => form.Fields.Cast<ITisFieldData>().Where(field => filtr.Contains(field.Name))).ToArray());
            foreach (ITisFieldData field in fields)
            {
                // Appends a dot to values of two or more characters that do not already end with
                // one, so "Ing" becomes "Ing.". Single-character and empty values are left as they
                // are.
                if (field.Contents.Length > 1 && field.Contents[field.Contents.Length - 1] != '.')
                {
                    field.Contents += ".";
                }
            }
        }

        private void addDotInDomainFields(ITisClientServicesModule oCSM)
        {
            String[] filtr = CALLAREL.eFlow.ValidationUtility.CALLARELConfig.GetParamFromConfig("FieldsAddDotInDomain", new CALLARELConfigConstants()).Split(new char[] { ',', ';' });

            // Only configured fields whose contents have no dot yet are taken, so a value never
            // gets a second dot.
            var fields = oCSM.Dynamic.AvailableCollections.Cast<ITisCollectionData>().SelectMany(collection => collection.Forms.Cast<ITisFormData>().SelectMany(form => form.Fields.Cast<ITisFieldData>().Where(field => filtr.Contains(field.Name) && !field.Contents.Contains("."))).ToArray());
            foreach (ITisFieldData field in fields)
            {
                // Suffixes are tried from two to four letters, and the first match wins. Each
                // length check needs at least one character before the suffix, so a bare "CZ" is
                // left unchanged. Example: "seznamcz" ends in "CZ" after upper-casing and becomes
                // "seznam.CZ", which keeps the original case before the dot.
                if (field.Contents.Length > 2)
                {
                    switch (field.Contents.ToUpper().Substring(field.Contents.Length - 2, 2))
                    {
                        case "CZ":
                            field.Contents = field.Contents.Substring(0, field.Contents.Length - 2) + ".CZ";
                            // Here continue moves on to the next field in the foreach, so no
                            // longer suffix is tried after a match.
                            continue;
                        case "SK":
                            field.Contents = field.Contents.Substring(0, field.Contents.Length - 2) + ".SK";
                            continue;
                        case "EU":
                            field.Contents = field.Contents.Substring(0, field.Contents.Length - 2) + ".EU";
                            continue;
                        case "JP":
                            field.Contents = field.Contents.Substring(0, field.Contents.Length - 2) + ".JP";
                            continue;
                    }
                }
                if (field.Contents.Length > 3)
                {
                    switch (field.Contents.ToUpper().Substring(field.Contents.Length - 3, 3))
                    {
                        case "NET":
                            field.Contents = field.Contents.Substring(0, field.Contents.Length - 3) + ".NET";
                            continue;
                        case "COM":
                            field.Contents = field.Contents.Substring(0, field.Contents.Length - 3) + ".COM";
                            continue;
                        case "ORG":
                            field.Contents = field.Contents.Substring(0, field.Contents.Length - 3) + ".ORG";
                            continue;
                    }
                }
                if (field.Contents.Length > 4)
                {
                    switch (field.Contents.ToUpper().Substring(field.Contents.Length - 4, 4))
                    {
                        case "INFO":
                            field.Contents = field.Contents.Substring(0, field.Contents.Length - 4) + ".INFO";
                            // The four-letter block comes last, so break only ends the switch.
                            break;
                        case "NAME":
                            field.Contents = field.Contents.Substring(0, field.Contents.Length - 4) + ".NAME";
                            break;
                    }
                }
            }
        }

        private void replaceState(ITisClientServicesModule oCSM)
        {
            // Selects every field whose name contains "stat" in any case, and maps the value "čr"
            // or "cr", in any case, to "CZ".
            var fields = oCSM.Dynamic.AvailableCollections.Cast<ITisCollectionData>().SelectMany(collection => collection.Forms.Cast<ITisFormData>().SelectMany(form => form.Fields.Cast<ITisFieldData>().Where(field => field.Name.ToLower().Contains("stat"))).ToArray());
            foreach (ITisFieldData field in fields)
            {
                if (field.Contents.ToLower() == "čr" || field.Contents.ToLower() == "cr")
                {
                    field.Contents = "CZ";
                }
            }
        }

        private void replaceFinalPriceValue(ITisClientServicesModule oCSM)
        {
            var fields = oCSM.Dynamic.AvailableCollections.Cast<ITisCollectionData>().SelectMany(collection => collection.Forms.Cast<ITisFormData>().SelectMany(form => form.Fields.Cast<ITisFieldData>().Where(field => field.Name.ToLower().Contains("cilovacastka"))).ToArray());
            foreach (ITisFieldData field in fields)
            {
                // A target amount of "000" is cleared to an empty string. Any other value,
                // including "0", is kept.
                if (field.Contents.ToLower() == "000")
                {
                    field.Contents = string.Empty;
                }
            }
        }

        private void ReplaceDateFields(ITisClientServicesModule oCSM)
        {
            // Uses its own configured list of field names, split on commas and semicolons like the
            // other lists.
            String[] filtr = CALLAREL.eFlow.ValidationUtility.CALLARELConfig.GetParamFromConfig("FieldsAddDotInDate", new CALLARELConfigConstants()).Split(new char[] { ',', ';' });

            var fields = oCSM.Dynamic.AvailableCollections.Cast<ITisCollectionData>().SelectMany(collection => collection.Forms.Cast<ITisFormData>().SelectMany(form => form.Fields.Cast<ITisFieldData>().Where(field => filtr.Contains(field.Name))).ToArray());
            foreach (ITisFieldData field in fields)
            {
                // Spaces are removed first, so "1. 2. 1985" is read as "1.2.1985".
                field.Contents = field.Contents.Replace(" ", string.Empty);
                // Only values with exactly three parts, separated by dots or commas, are
                // rewritten. Other values keep their space-free form.
                if (field.Contents.Split(new char[] { '.', ',' }).Length != 3)
                {
                    continue;
                }
                var array = field.Contents.Split(new char[] { '.', ',' });
                // Day and month are padded to two digits and the year to four, then joined with no
                // separators. "1.2.1985" becomes "01021985" and "5,3,85" becomes "05030085". Parts
                // already longer than the pad width are left as they are.
                field.Contents = string.Format("{0}{1}{2}", array[0].PadLeft(2, '0'), array[1].PadLeft(2, '0'), array[2].PadLeft(4, '0'));
            }
        }

        public void findEvidencniCisloIntegra(ITisClientServicesModule oCSM)
        {
            var fields = oCSM.Dynamic.AvailableCollections.Cast<ITisCollectionData>().SelectMany(collection => collection.Forms.Cast<ITisFormData>().SelectMany(form => form.Fields.Cast<ITisFieldData>().Where(isEvidencniCisloOnFreedomPage)).ToArray());
            // The pattern is not anchored, so a comma-separated piece matches if it contains ten
            // consecutive digits anywhere.
            Regex rgx = new Regex(@"\d{10}");

            foreach (ITisFieldData field in fields)
            {
                // The first matching piece replaces the whole value, so "X1,1234567890,Y" becomes
                // "1234567890". If no piece matches, the field is left unchanged.
                foreach (String subString in field.Contents.Split(','))
                {
                    if (rgx.IsMatch(subString))
                    {
                        field.Contents = subString;
                        break;
                    }
                }
            }
        }

        public override void OnPrePutCollections(ITisClientServicesModule oCSM, ref bool bCanPut)
        {
            // Domain and title fixes run before the state, amount and date rewrites, and the PIN
            // lookup runs last. bCanPut is passed back unchanged.
            addDotInDomainFields(oCSM);
            addDotInTitleFields(oCSM);
            replaceState(oCSM);
            replaceFinalPriceValue(oCSM);
            ReplaceDateFields(oCSM);

            //изменение документа до отправки из-за PIN вместо evidencni cislo
            //забираем PIN из integra_id
            findEvidencniCisloIntegra(oCSM);

            //change next station to tile
            foreach (ITisCollectionData collection in oCSM.Dynamic.AvailableCollections)
            {
                // Every available collection is routed to the station named "Tile", whatever its
                // contents.
                collection.NextStation = "Tile";
            }
        }
    }
}
