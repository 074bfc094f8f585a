/*
 * Stops eFlow from picking up input files when the drive holding the temp path has too little free
 * space, and prepares each collection before it is put. For every available collection it sets the
 * batch name and next station, moves the batch's XML file from a search path read from the
 * application's configuration file into the "XML" path, and then reads that moved file back to tag
 * each page with its document type. Any failure during preparation is logged and rethrown, so the
 * base put handler runs only when every collection succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TiS.StationDeclaration.Portals.Events;
using TiS.Core.eFlowAPI;
using System.IO;
using System.Xml.Linq;
using System.Xml;

namespace CALLAREL.eFlow.Alvenix
{
	/// <summary>
	/// Both overrides run the base handler: before the disk check on reads, and after all
	/// collections are prepared on puts.
	/// </summary>
	public class FilePortal : EventsAdapterFilePortal
	{
        [System.Runtime.InteropServices.DllImport("kernel32", CharSet = System.Runtime.InteropServices.CharSet.Auto)]       
        static extern int GetDiskFreeSpaceEx(string lpDirectoryName, out ulong lpFreeBytesAvailable, out ulong lpTotalNumberOfBytes, out ulong lpTotalNumberOfFreeBytes);


        public override void OnPreFileRead(ITisClientServicesModule csm, string fileName, ref bool canGet)
        {
            base.OnPreFileRead(csm, fileName, ref canGet);

            DirectoryInfo dir = new DirectoryInfo(csm.BasicConfiguration.eFlowTempPath);

            ulong lpFreeBytesAvailable, lpTotalNumberOfBytes, lpTotalNumberOfFreeBytes;
            // Remove(2) shortens the root to the drive letter and colon, for example "C:\" becomes
            // "C:", before the free-space query.
            GetDiskFreeSpaceEx(dir.Root.Name.Remove(2), out lpFreeBytesAvailable, out lpTotalNumberOfBytes, out lpTotalNumberOfFreeBytes);
            // The limit is 1,000,000,000 bytes; below it canGet is set to false, overriding
            // whatever the base handler set.
            if (lpFreeBytesAvailable < 1000000000)
            {
                Logger.writeWarning(csm, string.Format("Nedostatek mista na disku: {0} B", lpFreeBytesAvailable.ToString()));
                canGet = false;
            }
        }
  
        // Вызывается перед отправкой машину.
        // Устанавливает значения внутренних полей документов
        public override void OnPrePutCollections(ITisClientServicesModule oCSM, ref bool bCanPut)
        {
            Logger.writeDebug(oCSM, "Volani OnPrePutCollections");
            try
            {
                //for each batch proccess DocumentTypes from xml
                for (int i = oCSM.Dynamic.FirstAvailableCollectionIndex; i <= oCSM.Dynamic.LastAvailableCollectionIndex; i++)
                {
                    ITisCollectionData CurrColl = oCSM.Dynamic.get_AvailableCollection(i);
                    // BatchName is copied from Name here, so the XML file names built below from
                    // BatchName and from Name are the same file.
                    CurrColl.BatchName = CurrColl.Name;
                    CurrColl.NextStation = "FormID";

                    Logger.writeInfo(oCSM, "Procesuji davku {0}", CurrColl.Name);

                    XmlDocument configXml = new XmlDocument();
                    // The configuration file is loaded again for every collection; its path is
                    // built from the data path, the "Configuration" folder and the application
                    // name.
                    configXml.Load(oCSM.BasicConfiguration.eFlowDataPath + "Configuration\\" + oCSM.Application.AppName + ".xml");
                    // The search path depends on the collection's flow type; if that node is
                    // missing, SelectSingleNode returns null and reading InnerText throws, which
                    // the catch logs and rethrows.
                    var xmlPath = configXml.SelectSingleNode("/configuration/FilePortal/Flows/" + CurrColl.FlowType + "/FlowInputParamsConfigObject/Config/SearchPaths/string").InnerText.Trim();
                    var xmlSourcePath = Path.Combine(xmlPath, CurrColl.BatchName + ".xml");
                    if (xmlSourcePath == string.Empty)
                    {
                        throw new Exception("Nepodařilo se načíst soubor s konfigurací eFlow");
                    }
                    string xmlDestPath = oCSM.PathLocator.get_Path("XML") + CurrColl.BatchName + ".xml";
                    if (!File.Exists(xmlSourcePath))
                        throw new Exception("XML soubor " + xmlSourcePath + " nebyl nalezen.");
                    Logger.writeDebug(oCSM, "Presouvam XML soubor {0} do {1}", xmlSourcePath, xmlDestPath);
                    // File.Copy without overwrite throws if a file of that name is already in the
                    // XML path, and then the source file is not deleted.
                    File.Copy(xmlSourcePath, xmlDestPath);
                    File.Delete(xmlSourcePath);
                    string scanXOCRPath = oCSM.PathLocator.get_Path("XML");
                    var scanXml = scanXOCRPath + CurrColl.Name + ".xml";
                    // This loads the file that was just copied, because it has the same folder and
                    // the same name as xmlDestPath.
                    var scanDocument = XDocument.Load(scanXml);
                    foreach (ITisPageData oPageData in CurrColl.Pages)
                    {
                             
                        // For this batch and page index the ocrpage element gives a documentindex,
                        // and the document with that index gives documenttype; if no element
                        // matches, documentType is null.
                        string documentType = scanDocument.Element("batch").Element("documents").Elements("document").
                                    Where(element => element.Attribute("documentindex").Value == scanDocument.Element("batch").Element("ocr_batch").Elements("ocrpage").Where(sourceElement => sourceElement.Attribute("batchname").Value == CurrColl.BatchName 
                                     &&	sourceElement.Attribute("pageindex").Value == oPageData.OrderInBatch.ToString()).Select( sourceElement => sourceElement.Attribute("documentindex").Value).FirstOrDefault()).Select(element => element.Attribute("documenttype").Value).FirstOrDefault();                       
                        Logger.writeDebug(oCSM, "Nastavuji documentType {0} pro stranu {1} davky {2}", documentType, oPageData.OrderInBatch, oPageData.ParentCollection.Name);
                        oPageData.set_NamedUserTags("documentType", documentType);
                    }            
                }
            }
            catch (Exception e)
            {
                Logger.writeError(oCSM, e.Message);
                // Rethrowing skips the base OnPrePutCollections call below, and collections
                // already processed keep their moved files and tags.
                throw;
            }
            base.OnPrePutCollections(oCSM, ref bCanPut);
        }
        
        Dictionary<int, string> PageBarcode = new Dictionary<int, string>();
        bool wasSecondPage = false;
        string firstPageBarcode = string.Empty;
	}

}
