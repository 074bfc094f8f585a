/*
 * Thin wrappers that write messages to the client services module's logger under the fixed source
 * name "CALLAREL", each picking a severity and passing zero for the two trailing arguments. The
 * info and debug variants with a params list run the text through string.Format, while the others
 * log it unchanged.
 */
using TiS.Core.eFlowAPI;

namespace CALLAREL.eFlow
{
    internal static class Logger
    {
        private const string Name = "CALLAREL";

        public static void writeError(ITisClientServicesModule csm, string message)
        {
            csm.Logger.RequestMessageLog(
                message
                , Name
                , TIS_SEVERITY.TIS_SEVERITY_Error
                , 0
                , 0);
        }

        /// <summary>
        /// A call with a single string argument resolves to this overload rather than the object
        /// one, so braces in the text are read as format items and "{0}" with no parameters throws
        /// a FormatException.
        /// </summary>
        public static void writeInfo(ITisClientServicesModule csm, string message, params object[] parameters)
        {
            csm.Logger.RequestMessageLog(
                string.Format(message, parameters)
                , Name
                , TIS_SEVERITY.TIS_SEVERITY_Info
                , 0
                , 0);
        }

        public static void writeWarning(ITisClientServicesModule csm, string message)
        {
            csm.Logger.RequestMessageLog(
                message
                , Name
                , TIS_SEVERITY.TIS_SEVERITY_Warning
                , 0
                , 0);
        }

        /// <summary>
        /// Debug output is logged at Verbose severity.
        /// </summary>
        public static void writeDebug(ITisClientServicesModule csm, string message, params object[] parameters)
        {
            csm.Logger.RequestMessageLog(
                string.Format(message, parameters)
                , Name
                , TIS_SEVERITY.TIS_SEVERITY_Verbose
                , 0
                , 0);
        }

        public static void write(ITisClientServicesModule csm, string message, TIS_SEVERITY severity)
        {
            csm.Logger.RequestMessageLog(
                message
                , Name
                , severity
                , 0
                , 0);

        }

        /// <summary>
        /// The object's ToString text is logged, so a null error throws before anything is written.
        /// </summary>
        public static void writeError(ITisClientServicesModule csm, object error)
        {
            csm.Logger.RequestMessageLog(
                error.ToString()
                , Name
                , TIS_SEVERITY.TIS_SEVERITY_Error
                , 0
                , 0);
        }

        public static void writeInfo(ITisClientServicesModule csm, object info)
        {
            csm.Logger.RequestMessageLog(
                info.ToString()
                , Name
                , TIS_SEVERITY.TIS_SEVERITY_Info
                , 0
                , 0);
        }
    }
}
