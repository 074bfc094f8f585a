/*
 * Drives each station class through the host callbacks it handles, on test batches. Each test then
 * checks what the station left on the collection, its pages, forms and fields, the log and the
 * file system. FilePortal finds the batch XML through App.xml search paths, moves it and tags
 * pages with document types. PageOCR and DualMatch skip or order work per page and split forms one
 * per page. Processing rewrites field values and routes the batch to Tile. Tile and Completion tag
 * the operator, and Completion also blocks puts and forces revalidation. Some tests set static
 * singletons and reset them afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CALLAREL.eFlow.Alvenix;
using eFLOW;
using TiS.Applications.eFlowProcessShell;
using TiS.Core.eFlowAPI;
using TiS.Core.eFlowAPI.Events.IPEServices;
using TiS.DataEntry;
using TiS.DataEntry.ApplicationServices;
using TiS.DataEntry.DataAccess.Interfaces;
using Xunit;

namespace CALLAREL.Tests
{
   public class StationTests
   {
      [Fact]
      public void FilePortalMovesTheBatchXmlAndTagsPagesWithTheirDocumentType()
      {
         // A fresh temporary root per run lets the test check the moved XML and the removed input
         // file without leftovers from earlier runs.
         string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + "/";
         Directory.CreateDirectory(root + "Configuration");
         Directory.CreateDirectory(root + "in");
         Directory.CreateDirectory(root + "XML");
         // The first search path has spaces around it, so finding in/B1.xml shows the paths are
         // trimmed; /nowhere is a second path that does not exist.
         File.WriteAllText(root + "Configuration/App.xml", "<configuration><FilePortal><Flows><Flow1><FlowInputParamsConfigObject><Config><SearchPaths>" +
            "<string> " + root + "in </string><string>/nowhere</string></SearchPaths></Config></FlowInputParamsConfigObject></Flow1></Flows></FilePortal></configuration>");
         // Only ocrpage entries with batchname B1 count. Page index 0 belongs to document 2, which
         // is 37001A, and page 1 to document 1, which is 10001A. The X entry would have tagged
         // page 0 as 10001A, so the later assertions show it is ignored.
         File.WriteAllText(root + "in/B1.xml", "<batch><documents><document documentindex='1' documenttype='10001A'/><document documentindex='2' documenttype='37001A'/></documents>" +
            "<ocr_batch><ocrpage batchname='X' pageindex='0' documentindex='1'/><ocrpage batchname='B1' pageindex='0' documentindex='2'/><ocrpage batchname='B1' pageindex='1' documentindex='1'/></ocr_batch></batch>");
         // Each call builds a two-page batch whose data path, application name and XML folder
         // point into the temporary root, so root/Configuration/App.xml is the file read.
         Func<Batch> portalBatch = () =>
         {
            var b = new Batch(pages: 2);
            b.Csm.BasicConfiguration.eFlowDataPath = root;
            b.Csm.Application.AppName = "App";
            b.Csm.PathLocator.Paths["XML"] = root + "XML/";
            return b;
         };
         var batch = portalBatch();
         bool canPut = true;

         // One call sets the batch name and next station FormID, tags both pages and moves B1.xml
         // from the in folder to the XML folder.
         new FilePortal().OnPrePutCollections(batch.Csm, ref canPut);

         Assert.Equal("B1", batch.Collection.BatchName);
         Assert.Equal("FormID", batch.Collection.NextStation);
         Assert.Equal("37001A", batch.Page(0).get_NamedUserTags("documentType"));
         Assert.Equal("10001A", batch.Page(1).get_NamedUserTags("documentType"));
         Assert.True(File.Exists(root + "XML/B1.xml"));
         Assert.False(File.Exists(root + "in/B1.xml"));

         // A second batch cannot find B1.xml because it has already been moved; the portal throws
         // a plain Exception and the last log line says the file was not found.
         var missing = portalBatch();
         Assert.Throws<Exception>(() => new FilePortal().OnPrePutCollections(missing.Csm, ref canPut));
         Assert.Contains("nebyl nalezen", missing.Csm.Logger.Lines.Last());
      }

      [Fact]
      public void PageOcrSkipsMarkerPagesAndSplitsUnmarkedCollections()
      {
         var marked = new Batch(pages: 2);
         // Only the second page carries a Barcode tag.
         marked.Page(1).NamedUserTags["Barcode"] = "x12345Ay";
         var plain = new Batch(pages: 2);
         plain.Field("Jmeno", "Jan", 1);
         plain.Form.AddFieldTable("Polozky", plain.Page(1));
         bool abort = false, canPut = true;

         // PageSkipped is static, so it is reset first. Page numbers passed to OnPrePageProcess
         // are one-based, so 2 is the tagged page and only that call sets the flag.
         StationAPI.PageSkipped = false;
         new PageOCR().OnPrePageProcess(marked.Csm, 1, ref abort);
         Assert.False(StationAPI.PageSkipped);
         new PageOCR().OnPrePageProcess(marked.Csm, 2, ref abort);
         Assert.True(StationAPI.PageSkipped);

         new PageOCR().OnPrePutCollections(marked.Csm, ref canPut);
         // The split runs on a task with a ten-second limit, so a hang fails the test instead of
         // stalling the run.
         Assert.True(Task.Run(() => new PageOCR().OnPrePutCollections(plain.Csm, ref canPut)).Wait(10000));

         // The batch with a marker page keeps its single form. The unmarked one is split into
         // FP0001 and FP0002, one per page, with no fields left on any form or page.
         Assert.Equal(new[] { "Form1" }, marked.Collection.Forms.Select(f => f.Name));
         Assert.Equal(new[] { "FP0001", "FP0002" }, plain.Collection.Forms.Select(f => f.Name));
         Assert.Equal("FP0002", plain.Page(1).ParentForm.Name);
         Assert.Empty(plain.Page(1).LinkedFields);
         Assert.Empty(plain.Collection.Forms.SelectMany(f => f.Fields));
      }

      /// <summary>
      /// The sentinel "unset" shows whether the order hook wrote a value; an empty result means no
      /// further template.
      /// </summary>
      private static string NextTemplate(DualMatch station, ITisClientServicesModule csm)
      {
         string next = "unset";
         station.OnEFIOrderHook(csm, "", "", ref next, 255);
         return next;
      }

      [Fact]
      public void DualMatchWalksConfiguredTemplatesAndForcesThe37Family()
      {
         // Page types: 10001A is walked through several templates, 37001A is forced to a single
         // template, and 99999 gets none.
         var batch = new Batch(pages: 3);
         var form2 = batch.Collection.Forms.CreateNew("Form2");
         batch.Collection.Forms.CreateNew("Form3");
         batch.Page(0).NamedUserTags["documentType"] = "10001A";
         batch.Page(1).NamedUserTags["documentType"] = "37001A";
         batch.Page(2).NamedUserTags["documentType"] = "99999";
         var station = new DualMatch();
         bool abort = false;
         short match = 0;

         // OnCollectionChanged must come first. The fresh DualMatch at the end skips it and
         // rejects collection 0 when it processes page 1.
         station.OnCollectionChanged(batch.Csm, "B1", 0);
         // Processing page 2 moves it from Form1 into Form2, so Form1 keeps P1 and P3.
         station.OnPrePageProcess(batch.Csm, 2, ref abort);
         Assert.Same(form2, batch.Page(1).ParentForm);
         Assert.Equal(new[] { "P1", "P3" }, batch.Form.LinkedPages.Select(p => p.Name));
         // A 37001A page gets no template through the order hook. Instead, the page-id hook forces
         // E_37001A_1_01 as both the page id and the loaded template.
         Assert.Equal("", NextTemplate(station, batch.Csm));
         var pageId = new IPEString();
         var regions = new IPEROIList();
         station.OnPostPageIdHook(batch.Csm, null, regions, pageId, null, ref match);
         Assert.Equal("E_37001A_1_01", pageId.Contents);
         Assert.Equal("E_37001A_1_01", regions.LoadedTemplate);

         // A 10001A page yields its three templates in turn and then empty; the page-id hook then
         // leaves the id empty and loads no template.
         station.OnPrePageProcess(batch.Csm, 1, ref abort);
         Assert.Equal(new[] { "E_10001A_1_01", "E_10001A_2_01", "E_10001A_3_01", "" },
            Enumerable.Range(0, 4).Select(i => NextTemplate(station, batch.Csm)));
         pageId = new IPEString();
         regions = new IPEROIList();
         station.OnPostPageIdHook(batch.Csm, null, regions, pageId, null, ref match);
         Assert.Equal("", pageId.Contents);
         Assert.Null(regions.LoadedTemplate);

         // An unlisted type gets no template but, unlike the missed collection change, does not
         // reject the collection.
         station.OnPrePageProcess(batch.Csm, 3, ref abort);
         Assert.Equal("", NextTemplate(station, batch.Csm));
         Assert.Empty(batch.Csm.Dynamic.RejectedCollections);

         new DualMatch().OnPrePageProcess(batch.Csm, 1, ref abort);
         Assert.Contains(0, batch.Csm.Dynamic.RejectedCollections);
      }

      [Fact]
      public void DualMatchMakesOneFormPerPage()
      {
         // Eleven pages give eleven forms, and the eleventh is named FP000B rather than FP0011;
         // the fields on page one are removed.
         var batch = new Batch(pages: 11);
         batch.Field("Jmeno", "Jan");
         batch.Form.AddFieldTable("Polozky", batch.Page(0));

         Assert.True(Task.Run(() => new DualMatch().MakeBatchOnePageOneForm(batch.Collection)).Wait(10000));

         Assert.Equal(11, batch.Collection.Forms.Count);
         Assert.Equal("FP000B", batch.Page(10).ParentForm.Name);
         Assert.Empty(batch.Page(0).LinkedFields);
      }

      [Fact]
      public void ProcessingCleansFieldsAndRoutesToTile()
      {
         // Page 2 is tagged with a 38123B type. On that page, EvidencniCislo loses its A1, prefix,
         // while the same value in a differently named field on page 1 is left as is.
         var batch = new Batch(pages: 2);
         batch.Page(1).NamedUserTags["documentType"] = "38123B";
         var domain = batch.Field("Domena", "examplecz");
         var title = batch.Field("TitulPred", "Ing");
         var date = batch.Field("DatumNarozeni", "1. 2. 1990");
         var state = batch.Field("StatNarozeni", "ČR");
         var amount = batch.Field("CilovaCastka", "000");
         var pin = batch.Field("EvidencniCislo", "A1,1234567890", 1);
         var otherPin = batch.Field("EvidencniCislo2", "A1,1234567890", 0);
         bool canPut = true;

         new Processing().OnPrePutCollections(batch.Csm, ref canPut);

         // Expected rewrites: the domain gains a dot before an upper-cased CZ, the title gains a
         // trailing dot, the spaced date becomes ddMMyyyy, ČR becomes CZ and an all-zero amount is
         // emptied; the batch is then routed to Tile.
         Assert.Equal("example.CZ", domain.Contents);
         Assert.Equal("Ing.", title.Contents);
         Assert.Equal("01021990", date.Contents);
         Assert.Equal("CZ", state.Contents);
         Assert.Equal("", amount.Contents);
         Assert.Equal("1234567890", pin.Contents);
         Assert.Equal("A1,1234567890", otherPin.Contents);
         Assert.Equal("Tile", batch.Collection.NextStation);
      }

      /// <summary>
      /// Only some inputs are changed. The net, info and cz endings are dotted, while a bare cz, an
      /// already dotted domain and a de ending stay as typed, and so does Ph.D. The comma date
      /// 1,2,90 is padded to 01020090 with the year kept as 0090, and 1.2 is left alone.
      /// </summary>
      [Theory]
      [InlineData("Domena", "examplenet", "example.NET")]
      [InlineData("Domena", "xinfo", "x.INFO")]
      [InlineData("Domena", "cz", "cz")]
      [InlineData("Domena", "example.com", "example.com")]
      [InlineData("Domena", "examplede", "examplede")]
      [InlineData("TitulZa", "Ph.D.", "Ph.D.")]
      [InlineData("DatumPodpisu", "1,2,90", "01020090")]
      [InlineData("DatumPodpisu", "1.2", "1.2")]
      public void ProcessingFixesOnlyTheConfiguredForms(string field, string value, string expected)
      {
         var batch = new Batch();
         var data = batch.Field(field, value);
         bool canPut = true;

         new Processing().OnPrePutCollections(batch.Csm, ref canPut);

         Assert.Equal(expected, data.Contents);
      }

      [Fact]
      public void TileTagsCollectionsWithTheOperator()
      {
         var batch = new Batch();
         bool canPut = true;

         // The current operating-system user name is expected in the collection tag IDOT.
         new Tile().OnPrePutCollections(batch.Csm, ref canPut);

         Assert.Equal(Environment.UserName, batch.Collection.NamedUserTags["IDOT"]);
      }

      [Fact]
      public void CompletionBlocksThePutOnAStarAndMarksTheFields()
      {
         var batch = new Batch();
         var bad = batch.Field("Poznamka", "ne*c");
         batch.Field("Jmeno", "Jan");
         // The work batch mirrors B1 as the station sees it, with field Poznamka in group G of
         // Form1. The station is expected to set this status to FailedValidation when the field
         // holds a star.
         var dataField = new DataField { ValidStatus = ValidStatus.Valid };
         var workBatch = new WorkBatch { Name = "B1" };
         workBatch.Forms["Form1"] = new WorkForm();
         workBatch.Forms["Form1"].Groups["G"] = new WorkGroup();
         workBatch.Forms["Form1"].Groups["G"].Fields["Poznamka"] = dataField;
         // The work unit lives on a static singleton; the test sets it back to null at the end so
         // later tests do not see it.
         StationCreator.SingletonInstance.State.WorkUnit = new WorkUnit();
         StationCreator.SingletonInstance.State.WorkUnit.WorkBatches.Add(workBatch);
         var collections = new TisCollectionDataArray { batch.Collection };
         bool canPut = true;

         // A star in Poznamka blocks the put, logs the affected field names and tags the
         // collection IDOC with the user name.
         new Completion().OnPrePutCollections(batch.Csm, collections, ref canPut);

         Assert.False(canPut);
         Assert.Equal(ValidStatus.FailedValidation, dataField.ValidStatus);
         Assert.EndsWith("v polich: Poznamka", batch.Csm.Logger.Lines.Last());
         Assert.Equal(Environment.UserName, batch.Collection.NamedUserTags["IDOC"]);

         bad.Contents = "necitelne";
         // canPut is still false from the previous call, so true here shows the station sets the
         // flag either way.
         new Completion().OnPrePutCollections(batch.Csm, collections, ref canPut);
         Assert.True(canPut);

         // A null content blocks the put again.
         bad.Contents = null;
         new Completion().OnPrePutCollections(batch.Csm, collections, ref canPut);
         Assert.False(canPut);
         StationCreator.SingletonInstance.State.WorkUnit = null;
      }

      [Fact]
      public void CompletionLoginForcesValidationOfAFieldLeftWithoutIt()
      {
         var batch = new Batch();
         var field = batch.Field("DatumNarozeni", "01022000");
         var flow = new TisFlow();
         flow.AddField(field.Setup);
         // The field's setup is placed in the Alvenix flow, so OnLogin can attach to its enter and
         // exit events.
         batch.Csm.Setup.Flows["Alvenix"] = flow;
         var current = new DataField { ValidStatus = ValidStatus.Valid };
         // This current field on the station singleton is the one whose status the exit handler
         // changes.
         StationCreator.SingletonInstance.State.Field = current;
         // A pending soft-check entry for another field, which entering a field is expected to
         // clear.
         CheckProvider.softChecker.Add(new TestField(1, 0, "Jine", "x"));

         new Completion().OnLogin(batch.Csm);

         // Entering clears the pending soft checks. After a soft date check, the first exit keeps
         // Valid; a second exit with no check in between sets NotDone, forcing validation.
         flow.EventFirer.FireEnter(batch.Csm, field);
         Assert.Empty(CheckProvider.softChecker);
         int result = 0;
         new ValidationFunctions().SoftCheckDate(batch.Csm, field, field.Contents, ref result);
         flow.EventFirer.FireExiting(batch.Csm, field);
         Assert.Equal(ValidStatus.Valid, current.ValidStatus);
         flow.EventFirer.FireExiting(batch.Csm, field);
         Assert.Equal(ValidStatus.NotDone, current.ValidStatus);
      }
   }
}
