using System.IO;
using System.Reflection;
using System.Xml;

namespace CALLAREL.eFlow.ValidationUtility
{
    /// <summary>
    /// Reads settings from the vendor configuration file (root element config) that lies in the
    /// plug-in assembly's folder.
    /// </summary>
    public static class CALLARELConfig
    {
        /// <summary>
        /// Text of /config/name; a missing entry gives an empty string.
        /// </summary>
        public static string GetParamFromConfig(string name, ISCSConfigConstants constants)
        {
            return ReadParam(name, string.Empty, constants);
        }

        /// <summary>
        /// Text of /config/section/name; a missing entry gives defaultValue.
        /// </summary>
        public static string GetParamFromConfig(string section, string name, string defaultValue, ISCSConfigConstants constants)
        {
            return ReadParam(section + "/" + name, defaultValue, constants);
        }

        private static string ReadParam(string path, string defaultValue, ISCSConfigConstants constants)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), constants.GetConfigFileName()));
            XmlNode node = doc.SelectSingleNode("/config/" + path);
            return node == null ? defaultValue : node.InnerText;
        }
    }
}
