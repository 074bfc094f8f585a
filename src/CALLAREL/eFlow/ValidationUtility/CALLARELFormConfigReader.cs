using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace CALLAREL.eFlow.ValidationUtility
{
    /// <summary>
    /// Reads a form definition saved as an Excel 2003 XML spreadsheet: in its first worksheet the
    /// first row names the columns and every further row defines the field named in its first cell.
    /// </summary>
    public class CALLARELFormConfigReader
    {
        private static readonly XNamespace ss = "urn:schemas-microsoft-com:office:spreadsheet";
        private readonly Dictionary<string, Dictionary<string, string>> fields;
        private readonly List<string> fieldNames = new List<string>();

        /// <param name="path">Path of the Form_&lt;type&gt;.xls.xml file</param>
        /// <param name="ignoreCase">Field and column names match ignoring case</param>
        public CALLARELFormConfigReader(string path, bool ignoreCase)
        {
            StringComparer comparer = ignoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal;
            fields = new Dictionary<string, Dictionary<string, string>>(comparer);
            XElement table = XDocument.Load(path).Descendants(ss + "Worksheet").First().Element(ss + "Table");
            List<string> columns = null;
            foreach (XElement row in table.Elements(ss + "Row"))
            {
                List<string> cells = ReadCells(row);
                if (columns == null)
                {
                    columns = cells;
                    continue;
                }
                if (cells.Count == 0 || string.IsNullOrEmpty(cells[0]) || fields.ContainsKey(cells[0]))
                    continue;
                var values = new Dictionary<string, string>(comparer);
                for (int i = 0; i < cells.Count && i < columns.Count; i++)
                {
                    if (!string.IsNullOrEmpty(columns[i]))
                        values[columns[i]] = cells[i];
                }
                fields.Add(cells[0], values);
                fieldNames.Add(cells[0]);
            }
        }

        /// <summary>
        /// A cell's ss:Index attribute gives its 1-based column when cells before it are left out.
        /// </summary>
        private static List<string> ReadCells(XElement row)
        {
            var cells = new List<string>();
            foreach (XElement cell in row.Elements(ss + "Cell"))
            {
                string index = (string)cell.Attribute(ss + "Index");
                if (index != null)
                {
                    while (cells.Count < int.Parse(index) - 1)
                        cells.Add(null);
                }
                XElement data = cell.Element(ss + "Data");
                cells.Add(data == null ? null : data.Value);
            }
            return cells;
        }

        /// <summary>
        /// Value of the column for the field; null for an unknown field or column.
        /// </summary>
        public string GetFieldValue(string columnName, string fieldName, bool trim)
        {
            Dictionary<string, string> values;
            string value;
            if (!fields.TryGetValue(fieldName, out values) || !values.TryGetValue(columnName, out value) || value == null)
                return null;
            return trim ? value.Trim() : value;
        }

        public string[] GetFieldNames()
        {
            return fieldNames.ToArray();
        }
    }
}
