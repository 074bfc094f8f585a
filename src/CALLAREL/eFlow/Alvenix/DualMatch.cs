/*
 * Handles the eFlow processing events that bind pages to forms and pick EFI templates for each
 * page from a per-document-type list in configuration. OnCollectionChanged must run first: it
 * stores the collection that OnPrePageProcess reads, and the page it selects is shared state for
 * the later hooks. OnPrePageProcess picks the page, resets the EFI try state and relinks the page
 * to the form with the same index. OnEFIOrderHook then hands out one candidate EFI per call for
 * that page. OnPostPageIdHook forces an EFI when identification left the page id empty and the
 * page's documentType matches FreedomDocType.
 */
using System;
using eFLOW;
using TiS.Core.eFlowAPI;
using TiS.Core.eFlowAPI.Events.IPEServices;
using System.Runtime.InteropServices;
using TiS.Core.eFlowAPI.Events.Definitions;
using CALLAREL.eFlow.ValidationUtility;
using System.Windows.Forms;
using System.Data.SqlTypes;
using System.Text.RegularExpressions;

namespace CALLAREL.eFlow.Alvenix
{
	/// <summary>
	/// eFlow processing event handler that assigns EFI templates to pages according to their document type.
	/// </summary>
	public class DualMatch : TiS.Core.eFlowAPI.Events.EventsAdapterProcessing
    {
        /// <summary>
        /// Matches "37" or "38", then three digits and one word character, with no end anchor, so
        /// "37123A" and "38000AB" both match. Matching pages get no EFI from the order hook and are
        /// given a forced EFI in OnPostPageIdHook instead.
        /// </summary>
        Regex FreedomDocType = new Regex(@"^3[78]\d{3}\w{1}");
        /// <summary>
        /// Zero-based index of the page being processed; -1 means no page is selected.
        /// </summary>
        int currentPageNumber = -1;
        /// <summary>
        /// Page index for which the EFI try count was last started; -1 makes the next
        /// OnEFIOrderHook call treat the page as new.
        /// </summary>
        int _last_efi_order_hook_document_number = 0;
        /// <summary>
        /// documentType read on the first hook call for a page, reused on later calls for that
        /// page.
        /// </summary>
        string _last_efi_order_hook_determinator = "";
        ITisPageData currentPageData = null;
        ITisCollectionData currentCollectionData = null;
        /// <summary>
        /// One-based position of the next EFI to hand out from the configured list.
        /// </summary>
        int _curr_document_efi_try_count = 0;

		public DualMatch()
		{ }

        public override void OnPrePageProcess(ITisClientServicesModule oCSM, short nPageNumber, ref bool bAbortProcess)
        {
            try
            {
                // nPageNumber is one-based, so page 1 maps to index 0.
                int nPageID = nPageNumber - 1;

                // Throws if OnCollectionChanged has not yet set currentCollectionData; the catch
                // then logs the error and rejects.
                currentPageData = currentCollectionData.get_PageByIndex((Int16)nPageID);
                currentPageNumber = nPageID;
                _last_efi_order_hook_document_number = -1;
                _last_efi_order_hook_determinator = "";

                // Moves the page's link from its current parent form to the form at the same index
                // as the page, so page 3 ends up linked to form 3.
                ITisFormData frmData = currentPageData.ParentCollection.get_FormByIndex((short)currentPageNumber);
                currentPageData.ParentForm.RemovePageLink(currentPageData.Name);
                frmData.AddPageLink(currentPageData);
            }
            catch (Exception ex)
            {
                // Any failure is logged and the collection is stamped as rejected rather than
                // rethrown.
                eFLOW.CALLARELGlobalModule.LogError(ex, (TisClientServicesModule)oCSM, "DualMatch", "OnPrePageProcess");
                oCSM.Dynamic.set_StampAsReject(0, true);
            }
        }


        public override void OnCollectionChanged(ITisClientServicesModule oCSM, string sCollectionName, int nCollectionId)
        {
            try
            {

                // Clears the page state so no page or EFI count from the previous collection
                // carries over.
                currentCollectionData = oCSM.Dynamic.get_AvailableCollection(nCollectionId);
                currentPageData = null;
                currentPageNumber = -1;
                _last_efi_order_hook_document_number = -1;
            }
            catch (Exception ex)
            {
                eFLOW.CALLARELGlobalModule.LogError(ex, (TisClientServicesModule)oCSM, "DualMatch", "OnCollectionChanged");
                oCSM.Dynamic.set_StampAsReject(0, true);
            }
        }

        /// <summary>
        /// Binds to an export of the native library with stdcall and ANSI strings; the managed
        /// signature must match the native one.
        /// </summary>
        [DllImport(@"eFlowOcrFree.dll", EntryPoint = "OnPrePageProcess", CharSet = CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern void OnCorePrePageProcess(ITisClientServicesModule oCSM, short nPageNumber, ref bool bAbortProcess);

        [DllImport("eFlowOcrFree.dll", EntryPoint = "OnCollectionChanged", CharSet = CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern void OnCoreCollectionChanged(ITisClientServicesModule oCSM, string sCollectionName, int nCollectionId);

        public virtual void OnPostGetCollections(ITisClientServicesModule oCSM)
        {
        }

        [DllImport(@"eFlowOcrFree.dll", EntryPoint = "ApplyFreedom", CharSet = CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern void ApplyFreedom(ITisClientServicesModule oCSM, TiS.Core.eFlowAPI.Events.IPEServices.IIPEBitmap oPageImage, TiS.Core.eFlowAPI.Events.IPEServices.IIPEROIList oROIList, TiS.Core.eFlowAPI.Events.IPEServices.IIPEString oPageId, TiS.Core.eFlowAPI.Events.IPEServices.IIPEPageMatch oPageMatch, ref Int16 MatchCode);

        /// <summary>
        /// Deletes each form by repeatedly taking index 0 until none remain, then creates one form
        /// per page named "FP" plus the one-based index as four uppercase hex digits, so the page
        /// at index 9 gets "FP000A".
        /// </summary>
        public void MakeBatchOnePageOneForm(ITisCollectionData Coll)
        {

            while (Coll.Forms.Count > 0)
            {
                DeleteForm(Coll.Forms.GetByIndex(0));
            }

            for (Int32 i = 0; i < Coll.Pages.Count; i++)
            {
                ITisPageData page = Coll.Pages.GetByIndex(i);
                ITisFormData frm = Coll.Forms.CreateNew("FP" + (i + 1).ToString("X4"));
                frm.AddPageLink(page);
            }
        }

        /// <summary>
        /// Always removes index 0 because each removal shifts the collection; fields, tables and
        /// group links go first, then each linked page is stripped and unlinked, and only then is
        /// the form removed from its collection.
        /// </summary>
        public void DeleteForm(ITisFormData Form)
        {

            while (Form.Fields.Count > 0) Form.RemoveField(Form.Fields.GetByIndex(0).Name);
            while (Form.FieldTables.Count > 0) Form.RemoveFieldTable(Form.FieldTables.GetByIndex(0).Name);
            while (Form.LinkedFieldGroups.Count > 0) Form.RemoveFieldGroupLink(Form.LinkedFieldGroups.GetByIndex(0).Name);
            while (Form.LinkedPages.Count > 0)
            {
                ITisPageData Page = Form.LinkedPages.GetByIndex(0);
                ClearPageLinks(Page);
                Form.RemovePageLink(Page.Name);
            }
            Form.ParentCollection.RemoveForm(Form.Name);
        }

        /// <summary>
        /// Removes the page's field and field-table links so none point at the form being deleted.
        /// </summary>
        private void ClearPageLinks(ITisPageData Page)
        {
            while (Page.LinkedFields.Count > 0) Page.RemoveFieldLink(Page.LinkedFields.GetByIndex(0).Name);
            while (Page.LinkedFieldTables.Count > 0) Page.RemoveFieldTableLink(Page.LinkedFieldTables.GetByIndex(0).Name);
        }

        /// <summary>
        /// Called repeatedly for the same page; each call returns the next EFI from the list, so
        /// the engine can try the templates in turn.
        /// </summary>
        public override void OnEFIOrderHook(ITisClientServicesModule oCSM, string sLastPageEFI, string sNewPageLastEFI, ref string sNewPageNextEFI, Int16 nNewPageNextEFILen)
        {
            string documentType = "";
            string newPageNextEFI = "";

            Logger.writeDebug(oCSM, "Volani OnEFIOrderHook");

            try
            {
                if (FreedomDocType.IsMatch(currentPageData.get_NamedUserTags("documentType")))
                {
                    sNewPageNextEFI = "";
                    return;
                }

                // The first call for a page reads the documentType tag and starts the count at 1;
                // later calls for that page reuse the cached type and advance the count.
                if (currentPageNumber != _last_efi_order_hook_document_number)
                {
                    documentType = currentPageData.get_NamedUserTags("documentType");
                    Logger.writeInfo(oCSM, "documentType-barcode: {0}", documentType);

                    _curr_document_efi_try_count = 1;
                    _last_efi_order_hook_document_number = currentPageNumber;
                    _last_efi_order_hook_determinator = documentType;
                }
                else
                {
                    documentType = _last_efi_order_hook_determinator;
                    _curr_document_efi_try_count++;
                }

                try
                {
                    // Reads key "BarCode_<documentType>" from section "ListEFI", split on commas
                    // or semicolons. With value "A, B;C" calls return "A", "B", "C", then "" once
                    // the count exceeds the list length; Trim removes the spaces.
                    string[] efis = CALLARELConfig.GetParamFromConfig("ListEFI", String.Format("BarCode_{0}", documentType), String.Empty, new CALLARELConfigConstants()).Split(new char[] { ',', ';' });
                    newPageNextEFI = ((_curr_document_efi_try_count > efis.Length) ? "" : efis[_curr_document_efi_try_count - 1]).Trim();
                    Logger.writeDebug(oCSM, "Testovana EFI: {0}", newPageNextEFI);
                }
                catch
                {
                    // Any failure reading or splitting the configuration yields an empty EFI.
                    newPageNextEFI = "";
                }



                sNewPageNextEFI = newPageNextEFI;
            }
            catch (Exception ex)
            {
                eFLOW.CALLARELGlobalModule.LogError(ex, (TisClientServicesModule)oCSM, "DualMatch", "OnEFIOrderHook");
                oCSM.Dynamic.set_StampAsReject(0, true);
            }
        }

        /// <summary>
        /// For each available collection, if identification left the page id empty and the current
        /// page's documentType matches FreedomDocType, the page id is overwritten and its ROIs
        /// reloaded.
        /// </summary>
        public override void OnPostPageIdHook(ITisClientServicesModule oCSM, IIPEBitmap oPageImage, IIPEROIList oROIList, IIPEString oPageId, IIPEPageMatch oPageMatch, ref Int16 MatchCode)
        {
            try
            {
                foreach (ITisCollectionData Collection in oCSM.Dynamic.AvailableCollections)
                {
                    bool emptyPageId = false;
                    ITisPageData currentPage = Collection.Pages.GetByIndex(this.currentPageNumber);

                    try
                    {
                        if (oPageId.Contents.Length == 0)
                        {
                            emptyPageId = true;
                        }

                        if (emptyPageId)
                        {
                            string documentType = currentPageData.get_NamedUserTags("documentType");

                            // Pages whose type does not match keep their empty page id.
                            if (!FreedomDocType.IsMatch(documentType)) continue;

                            // Type "37123A" gives "E_37123A_1_01".
                            string efi = String.Format("E_{0}_1_01", documentType);
                            Logger.writeDebug(oCSM, "Forcuju EFI: {0}", efi);


                            // The ROI list is cleared before the id is replaced so that Load fills
                            // it only with the regions of the forced EFI on this page image.
                            oROIList.Clear();
                            oPageId.Contents = efi;
                            oROIList.Load(oPageId, oPageImage);



                        }


                    }
                    catch (Exception ce)
                    {
                        // A failure while forcing the EFI is logged as fatal, and the loop moves
                        // on to the next collection.
                        oCSM.Logger.RequestMessageLog("unable to force EFI.\n" + ce.Message, "FormID:OnPostPageId", TisCALLARELMessageType.FatalError, 0, 0);
                    }
                }
            }
            catch (Exception ex)
            { Logger.writeError(oCSM, ex); }

            // The base hook runs in every case, including after errors.
            base.OnPostPageIdHook(oCSM, oPageImage, oROIList, oPageId, oPageMatch, ref MatchCode);
        }

        public override void OnPrePutCollections(ITisClientServicesModule oCSM, ref bool bCanPut)
        {
            base.OnPrePutCollections(oCSM, ref bCanPut);
        }
	}
}
