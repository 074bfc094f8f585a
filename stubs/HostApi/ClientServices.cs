// Stand-in for the capture host's client services (the real host is not available here): plain,
// in-memory, with only the members the plug-in calls, plus what a host needs to drive it.
using System;
using System.Collections.Generic;

namespace TiS.Core.eFlowAPI
{
   public enum TIS_SEVERITY { TIS_SEVERITY_Error, TIS_SEVERITY_Warning, TIS_SEVERITY_Info, TIS_SEVERITY_Verbose }

   public enum TisCALLARELMessageType { FatalError }

   public interface ITisClientServicesModule
   {
      TisDynamic Dynamic { get; }
      TisSetup Setup { get; }
      TisLogger Logger { get; }
      TisBasicConfiguration BasicConfiguration { get; }
      TisApplication Application { get; }
      TisPathLocator PathLocator { get; }
   }

   public class TisClientServicesModule : ITisClientServicesModule
   {
      public TisDynamic Dynamic { get; } = new TisDynamic();
      public TisSetup Setup { get; } = new TisSetup();
      public TisLogger Logger { get; } = new TisLogger();
      public TisBasicConfiguration BasicConfiguration { get; } = new TisBasicConfiguration();
      public TisApplication Application { get; } = new TisApplication();
      public TisPathLocator PathLocator { get; } = new TisPathLocator();
   }

   /// <summary>The collections the station holds; the host adds them.</summary>
   public class TisDynamic
   {
      public List<ITisCollectionData> AvailableCollections { get; } = new List<ITisCollectionData>();
      public List<ITisCollectionData> AvailableCollection => AvailableCollections;
      public int FirstAvailableCollectionIndex => 0;
      public int LastAvailableCollectionIndex => AvailableCollections.Count - 1;
      /// <summary>Indexes of the collections stamped as reject.</summary>
      public HashSet<int> RejectedCollections { get; } = new HashSet<int>();

      public ITisCollectionData get_AvailableCollection(int index) => AvailableCollections[index];

      public void set_StampAsReject(int index, bool reject)
      {
         if (reject) RejectedCollections.Add(index); else RejectedCollections.Remove(index);
      }
   }

   public class TisSetup
   {
      public Dictionary<string, TisFlow> Flows { get; } = new Dictionary<string, TisFlow>();
   }

   /// <summary>A flow's field setup; all its fields share one event firer.</summary>
   public class TisFlow
   {
      private readonly List<ITisFieldParams> fields = new List<ITisFieldParams>();
      public TisFieldEventFirer EventFirer { get; } = new TisFieldEventFirer();
      public int NumberOfFields => fields.Count;

      public ITisFieldParams get_FieldByIndex(short index) => fields[index];

      public void AddField(TisFieldParams field)
      {
         field.EventFirer = EventFirer;
         fields.Add(field);
      }
   }

   public delegate void TisFieldDelegate(ITisClientServicesModule oCSM, ITisFieldData oFieldData, string sFieldValue);

   public delegate void TisFieldOnExitingDelegate(ITisClientServicesModule oCSM, ITisFieldData oFieldData, ref bool bCancel);

   public class TisFieldEventFirer
   {
      public event TisFieldDelegate OnEnter;
      public event TisFieldOnExitingDelegate OnExiting;

      public void FireEnter(ITisClientServicesModule csm, ITisFieldData field) => OnEnter?.Invoke(csm, field, field.Contents);

      /// <summary>Returns true when a handler cancelled leaving the field.</summary>
      public bool FireExiting(ITisClientServicesModule csm, ITisFieldData field)
      {
         bool cancel = false;
         OnExiting?.Invoke(csm, field, ref cancel);
         return cancel;
      }
   }

   public interface ITisFieldParams
   {
      TisFieldEventFirer EventFirer { get; }
      TisRule get_LinkedRuleByIndex(int index);
   }

   /// <summary>Setup of a field or field group: its validation rules, the first made on demand.</summary>
   public class TisSetupObject
   {
      private readonly List<TisRule> rules = new List<TisRule>();

      public TisRule get_LinkedRuleByIndex(int index)
      {
         while (rules.Count <= index) rules.Add(new TisRule());
         return rules[index];
      }
   }

   public class TisFieldParams : TisSetupObject, ITisFieldParams
   {
      public TisFieldEventFirer EventFirer { get; set; }
   }

   public class TisRule
   {
      private readonly Dictionary<string, string> parameters = new Dictionary<string, string>();

      public void SetParameter(string name, string value) => parameters[name] = value;

      /// <summary>For the host, which shows InvalidMessage to the operator; null when never set.</summary>
      public string GetParameter(string name) => parameters.TryGetValue(name, out var value) ? value : null;
   }

   /// <summary>Keeps every log line and writes it to standard output.</summary>
   public class TisLogger
   {
      public List<string> Lines { get; } = new List<string>();

      public void RequestMessageLog(string message, string source, TIS_SEVERITY severity, int a, int b) => Write(message, source, severity.ToString());

      public void RequestMessageLog(string message, string source, TisCALLARELMessageType type, int a, int b) => Write(message, source, type.ToString());

      private void Write(string message, string source, string level)
      {
         string line = string.Format("[{0}] {1}: {2}", level, source, message.TrimEnd());
         Lines.Add(line);
         Console.WriteLine(line);
      }
   }

   public class TisBasicConfiguration
   {
      public string eFlowTempPath { get; set; }
      public string eFlowDataPath { get; set; }
   }

   public class TisApplication
   {
      public string AppName { get; set; }
   }

   public class TisPathLocator
   {
      public Dictionary<string, string> Paths { get; } = new Dictionary<string, string>();

      public string get_Path(string name) => Paths[name];
   }
}
