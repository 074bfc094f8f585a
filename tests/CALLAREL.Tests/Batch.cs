/*
 * Builds the one-collection batch that most tests run against. The collection, B1 in flow Flow1,
 * is added to the module's available collections. It holds form Form1 with the requested form
 * type, that many linked pages and a single field group, Form1_G. Page and Field give indexed
 * access to pages and add fields to that group. Parallel test runs are switched off for the whole
 * assembly because the tests share static state.
 */
using TiS.Core.eFlowAPI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CALLAREL.Tests
{
   /// <summary>Builds a one-collection batch in the host stand-in, as the host hands it to a station.</summary>
   public class Batch
   {
      public readonly TisClientServicesModule Csm = new TisClientServicesModule();
      public readonly TisCollectionData Collection;
      public readonly TisFormData Form;
      public readonly TisFieldGroupData Group;

      public Batch(string formType = "F", int pages = 1)
      {
         Collection = new TisCollectionData("B1", "Flow1");
         Csm.Dynamic.AvailableCollections.Add(Collection);
         Form = (TisFormData)Collection.Forms.CreateNew("Form1");
         Form.FormType = formType;
         for (int i = 0; i < pages; i++)
            Form.AddPageLink(Collection.AddPage("P" + (i + 1)));
         Group = Form.AddFieldGroup("Form1_G");
      }

      public TisPageData Page(int index) => (TisPageData)Collection.Pages.GetByIndex(index);

      public TisFieldData Field(string name, string contents, int page = 0) => Group.AddField(name, contents, Page(page));
   }
}
