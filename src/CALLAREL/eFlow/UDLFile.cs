/*
 * Builds an OLE DB connection string by reading the Provider entry of the [oledb] section from a
 * UDL file through the Win32 INI reader. When no file name is given, it falls back to a fixed
 * client path.
 */
using System.Runtime.InteropServices;
using System.Text;
using TiS.Core.eFlowAPI;

namespace CALLAREL.eFlow
{
    public class UDLFile
    {
        [DllImport("kernel32.dll")]
        private static extern uint GetPrivateProfileString(string lpAppName, string lpKeyName,
           string lpDefault, StringBuilder lpReturnedString, uint nSize, string lpFileName);
        public string GetConnectionString(string FileName)
        {
            string ConnectionString = null;
            StringBuilder Provider = new StringBuilder(256);

            // Fixed at the first case, so the FileName default always points to
            // connectDalveVel.udl.
            string tisPortal = "DalveVel_AP2PLE";
            if (FileName == null)
            {
                switch (tisPortal)
                {
                    case("DalveVel_AP2PLE"):
                        FileName = @"c:\Program Files\TIS\\eFlow 4\AppData\Client\DalveVel_AP2PLE\Customization\connectDalveVel.udl";
                        break;
                    case ("DRAREBEX"):
                        FileName = @"c:\Program Files\TIS\\eFlow 4\AppData\Client\DalveVel_AP2PLE\Customization\connectDRAREBEX.udl";
                        break;
                }
            }

            // Empty default and a 255-character limit that fits the 256-capacity buffer; a missing
            // file or key leaves the buffer empty and the method returns null.
            GetPrivateProfileString("oledb", "Provider", "", Provider, 255, FileName);
            if (Provider != null && Provider.Length > 0)
                ConnectionString = "Provider=" + Provider.ToString();
            return ConnectionString;
        }
    }
}
