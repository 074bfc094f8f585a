/*
 * Processing-station event handler that keeps pages and collections whose Barcode user tag matches
 * five digits followed by "A" out of normal handling. Before a page is processed, it is skipped if
 * any available collection's page at that position carries such a tag. Before collections are put,
 * each collection with no such page has its forms rebuilt so that every page gets one form of its
 * own. DeleteForm and ClearPageLinks take a form apart before it is removed from its collection.
 */
using TiS.Core.eFlowAPI;
using TiS.Core.eFlowAPI.Events;
using TiS.Applications.eFlowProcessShell;
using System.Text.RegularExpressions;

namespace CALLAREL.eFlow.Alvenix
{
    public class PageOCR : EventsAdapterProcessing 
    {
        public override void OnPrePageProcess(TiS.Core.eFlowAPI.ITisClientServicesModule oCSM, short nPageNumber, ref bool bAbortProcess)
        {
            foreach (ITisCollectionData oCollectionData1 in oCSM.Dynamic.AvailableCollections)
            {
                string barcodevalue = string.Empty;
                ITisPageData oPageData = oCollectionData1.Pages.GetByIndex(nPageNumber-1);
                barcodevalue = oPageData.NamedUserTags["Barcode"];
                // The pattern is not anchored, so the five digits and "A" may sit anywhere in the
                // tag, e.g. "X12345AB" matches.
                if (!string.IsNullOrEmpty(barcodevalue) && Regex.IsMatch(barcodevalue, @"\d{5}A"))
                    StationAPI.SkipPageProcess();
            }
        }

        public override void OnPrePutCollections(ITisClientServicesModule oCSM, ref bool bCanPut)
        {

            for (int i = oCSM.Dynamic.FirstAvailableCollectionIndex; i <= oCSM.Dynamic.LastAvailableCollectionIndex; i++)
            {
                ITisCollectionData collection;
                bool toProcess = true;
                collection = oCSM.Dynamic.AvailableCollection[i];

                foreach (ITisPageData page in collection.Pages)
                {
                    string barcodevalue = page.NamedUserTags["Barcode"];
                    // One matching page is enough to leave that collection's forms as they are.
                    if (!string.IsNullOrEmpty(barcodevalue) && Regex.IsMatch(barcodevalue, @"\d{5}A"))
                    {
                        toProcess = false;
                        break;
                    }
                }
                if (toProcess)
                {
                    MakeBatchOnePageOneForm(collection);
                }
            }
            // The base handler runs after the forms are rebuilt, with bCanPut passed through.
            base.OnPrePutCollections(oCSM,ref bCanPut);
        }


        public void MakeBatchOnePageOneForm(ITisCollectionData Coll)
        {
            while (Coll.Forms.Count > 0)
            {
                DeleteForm(Coll.Forms.GetByIndex(0));
            }
            ITisPageData page;
            ITisFormData form;

            int i;
            for (i = 0; i < Coll.Pages.Count; i++)
            {
                page = Coll.Pages.GetByIndex(i);
                // Forms are named from the one-based page position as four hex digits, e.g. the
                // eleventh page (i = 10) gets "FP000B".
                form = Coll.Forms.CreateNew("FP" + ((i + 1).ToString("X4")));
                form.AddPageLink(page);
            }
        }
        public void DeleteForm(ITisFormData Form)
        {
            // Each loop takes index 0 every time because each removal shrinks the collection it
            // reads from; page links go last, after each page's own field and table links are
            // cleared.
            while (Form.Fields.Count > 0)
                Form.RemoveField(Form.Fields.GetByIndex(0).Name);
            while (Form.FieldTables.Count > 0)
                Form.RemoveFieldTable(Form.FieldTables.GetByIndex(0).Name);
            while (Form.LinkedFieldGroups.Count > 0)
                Form.RemoveFieldGroupLink(Form.LinkedFieldGroups.GetByIndex(0).Name);
            while (Form.LinkedPages.Count > 0)
            {
                ITisPageData Page = Form.LinkedPages.GetByIndex(0);
                ClearPageLinks(Page);
                Form.RemovePageLink(Page.Name);
            }
            Form.ParentCollection.RemoveForm(Form.Name);
        }

        private void ClearPageLinks(ITisPageData Page)
        {
            while (Page.LinkedFields.Count > 0)
                Page.RemoveFieldLink(Page.LinkedFields.GetByIndex(0).Name);
            while (Page.LinkedFieldTables.Count > 0)
                Page.RemoveFieldTableLink(Page.LinkedFieldTables.GetByIndex(0).Name);
        }
    }
}
