// Stand-in for the capture host's event adapters, page identification and data-entry station
// (the real host is not available here): the hooks do nothing; the host reads what was recorded.
using System;
using System.Collections.Generic;
using TiS.Core.eFlowAPI;
using TiS.Core.eFlowAPI.Events.IPEServices;
using TiS.DataEntry.DataAccess.Interfaces;

namespace TiS.Core.eFlowAPI.Events
{
   public class EventsAdapter
   {
      public virtual void OnPrePutCollections(ITisClientServicesModule oCSM, ref bool bCanPut) { }
   }

   public class EventsAdapterTile : EventsAdapter { }

   public class EventsAdapterFreeProcess : EventsAdapter { }

   public class EventsAdapterProcessing : EventsAdapter
   {
      public virtual void OnPrePageProcess(ITisClientServicesModule oCSM, short nPageNumber, ref bool bAbortProcess) { }
      public virtual void OnCollectionChanged(ITisClientServicesModule oCSM, string sCollectionName, int nCollectionId) { }
      public virtual void OnEFIOrderHook(ITisClientServicesModule oCSM, string sLastPageEFI, string sNewPageLastEFI, ref string sNewPageNextEFI, Int16 nNewPageNextEFILen) { }
      public virtual void OnPostPageIdHook(ITisClientServicesModule oCSM, IIPEBitmap oPageImage, IIPEROIList oROIList, IIPEString oPageId, IIPEPageMatch oPageMatch, ref Int16 MatchCode) { }
   }

   public class EventsAdapterCompletion
   {
      public virtual void OnLogin(ITisClientServicesModule oCSM) { }
      public virtual void OnPrePutCollections(ITisClientServicesModule oCSM, ITisCollectionDataArray collections, ref bool canPut) { }
   }

   public class VFunctionAdapter { }
}

namespace TiS.Core.eFlowAPI.Events.Definitions
{
   public class FieldGroupVFunctionAdapter { }
}

namespace TiS.StationDeclaration.Portals.Events
{
   public class EventsAdapterFilePortal : TiS.Core.eFlowAPI.Events.EventsAdapter
   {
      public virtual void OnPreFileRead(ITisClientServicesModule csm, string fileName, ref bool canGet) { }
   }
}

namespace TiS.Core.eFlowAPI.Events.IPEServices
{
   public interface IIPEString { string Contents { get; set; } }
   public interface IIPEROIList { void Clear(); void Load(IIPEString pageId, IIPEBitmap pageImage); }
   public interface IIPEBitmap { }
   public interface IIPEPageMatch { }

   public class IPEString : IIPEString
   {
      public string Contents { get; set; } = string.Empty;
   }

   /// <summary>Records the template whose regions were loaded; the stand-in has no images.</summary>
   public class IPEROIList : IIPEROIList
   {
      public string LoadedTemplate { get; private set; }
      public void Clear() => LoadedTemplate = null;
      public void Load(IIPEString pageId, IIPEBitmap pageImage) => LoadedTemplate = pageId.Contents;
   }
}

namespace TiS.Applications.eFlowProcessShell
{
   public static class StationAPI
   {
      /// <summary>Set when the plug-in asks to skip the page being processed; the host resets it.</summary>
      public static bool PageSkipped { get; set; }

      public static void SkipPageProcess() => PageSkipped = true;
   }
}

namespace TiS.DataEntry.DataAccess.Interfaces
{
   public enum ValidStatus { NotDone, Valid, FailedValidation }

   public interface IValidatable { ValidStatus ValidStatus { get; set; } }

   public interface IDataField : IValidatable { }

   public class DataField : IDataField
   {
      public ValidStatus ValidStatus { get; set; }
   }
}

namespace TiS.DataEntry.ApplicationServices
{
   public class StationDataState
   {
      public WorkUnit WorkUnit { get; set; }
      /// <summary>The field the operator is on.</summary>
      public object Field { get; set; }
   }

   public class WorkUnit
   {
      public List<WorkBatch> WorkBatches { get; } = new List<WorkBatch>();
   }

   public class WorkBatch
   {
      public string Name { get; set; }
      public Dictionary<string, WorkForm> Forms { get; } = new Dictionary<string, WorkForm>();
   }

   public class WorkForm
   {
      public Dictionary<string, WorkGroup> Groups { get; } = new Dictionary<string, WorkGroup>();
   }

   public class WorkGroup
   {
      public Dictionary<string, IDataField> Fields { get; } = new Dictionary<string, IDataField>();
   }
}

namespace TiS.DataEntry
{
   public class StationCreator
   {
      public static StationCreator SingletonInstance { get; } = new StationCreator();
      public TiS.DataEntry.ApplicationServices.StationDataState State { get; set; } = new TiS.DataEntry.ApplicationServices.StationDataState();
   }
}
