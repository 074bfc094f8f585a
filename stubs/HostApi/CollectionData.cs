// Stand-in for the capture host's batch data (the real host is not available here): collections,
// pages, forms, field groups and fields held in memory and linked as the plug-in walks them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TiS.Core.eFlowAPI
{
   public class TisList<T> : IEnumerable<T> where T : class
   {
      internal readonly List<T> Items = new List<T>();
      public int Count => Items.Count;
      public T GetByIndex(int index) => Items[index];
      public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();
      IEnumerator IEnumerable.GetEnumerator() => Items.GetEnumerator();
   }

   /// <summary>Named user tags; an unset tag reads as empty.</summary>
   public class TisTags : IEnumerable<KeyValuePair<string, string>>
   {
      private readonly SortedDictionary<string, string> values = new SortedDictionary<string, string>();

      public string this[string name]
      {
         get { return values.TryGetValue(name, out var value) && value != null ? value : string.Empty; }
         set { values[name] = value; }
      }

      public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => values.GetEnumerator();
      IEnumerator IEnumerable.GetEnumerator() => values.GetEnumerator();
   }

   public abstract class TisTaggedData
   {
      public TisTags NamedUserTags { get; } = new TisTags();
      public string get_NamedUserTags(string name) => NamedUserTags[name];
      public void set_NamedUserTags(string name, string value) => NamedUserTags[name] = value;
   }

   public interface ITisCollectionDataArray : IEnumerable { }

   public class TisCollectionDataArray : List<ITisCollectionData>, ITisCollectionDataArray { }

   public interface ITisCollectionData
   {
      string Name { get; }
      string FlowType { get; }
      string BatchName { get; set; }
      string NextStation { get; set; }
      TisList<ITisPageData> Pages { get; }
      TisFormList Forms { get; }
      TisTags NamedUserTags { get; }
      string get_NamedUserTags(string name);
      void set_NamedUserTags(string name, string value);
      ITisPageData get_PageByIndex(short index);
      ITisFormData get_FormByIndex(short index);
      void RemoveForm(string name);
   }

   public interface ITisPageData
   {
      string Name { get; }
      int OrderInBatch { get; }
      ITisCollectionData ParentCollection { get; }
      ITisFormData ParentForm { get; }
      TisList<ITisFieldData> LinkedFields { get; }
      TisList<ITisFieldTableData> LinkedFieldTables { get; }
      TisTags NamedUserTags { get; }
      string get_NamedUserTags(string name);
      void set_NamedUserTags(string name, string value);
      void RemoveFieldLink(string name);
      void RemoveFieldTableLink(string name);
   }

   public interface ITisFormData
   {
      string Name { get; }
      string FormType { get; }
      int OrderInBatch { get; }
      ITisCollectionData ParentCollection { get; }
      TisList<ITisFieldData> Fields { get; }
      TisList<ITisFieldTableData> FieldTables { get; }
      TisList<ITisFieldGroupData> LinkedFieldGroups { get; }
      TisList<ITisPageData> LinkedPages { get; }
      ITisFieldData get_Field(string name);
      void RemoveField(string name);
      void RemoveFieldTable(string name);
      void RemoveFieldGroupLink(string name);
      void RemovePageLink(string name);
      void AddPageLink(ITisPageData page);
   }

   public interface ITisFieldGroupData
   {
      string Name { get; }
      string FieldGroupType { get; }
      TisList<ITisFieldData> LinkedFields { get; }
      TisSetupObject SetupFieldGroup { get; }
   }

   public interface ITisFieldData
   {
      string Name { get; }
      string Contents { get; set; }
      ITisPageData ParentPage { get; }
      ITisFormData ParentForm { get; }
      ITisFieldGroupData ParentFieldGroup { get; }
      ITisCollectionData ParentCollection { get; }
      ITisFieldParams SetupField { get; }
      int NumberOfSpecialTags { get; set; }
      string get_SpecialTags(short index);
      void set_SpecialTags(short index, string value);
   }

   /// <summary>Field tables, known here by name only.</summary>
   public interface ITisFieldTableData
   {
      string Name { get; }
   }

   public class TisFieldTableData : ITisFieldTableData
   {
      public string Name { get; set; }
   }

   public class TisCollectionData : TisTaggedData, ITisCollectionData
   {
      public TisCollectionData(string name, string flowType)
      {
         Name = name;
         FlowType = flowType;
         Forms = new TisFormList(this);
      }

      public string Name { get; }
      public string FlowType { get; }
      public string BatchName { get; set; }
      public string NextStation { get; set; }
      public TisList<ITisPageData> Pages { get; } = new TisList<ITisPageData>();
      public TisFormList Forms { get; }

      public TisPageData AddPage(string name)
      {
         var page = new TisPageData(this, name);
         Pages.Items.Add(page);
         return page;
      }

      public ITisPageData get_PageByIndex(short index) => Pages.GetByIndex(index);
      public ITisFormData get_FormByIndex(short index) => Forms.GetByIndex(index);
      public void RemoveForm(string name) => Forms.Items.RemoveAll(form => form.Name == name);
   }

   public class TisFormList : TisList<ITisFormData>
   {
      private readonly TisCollectionData collection;

      internal TisFormList(TisCollectionData collection) { this.collection = collection; }

      public ITisFormData CreateNew(string name)
      {
         var form = new TisFormData(collection, name);
         Items.Add(form);
         return form;
      }
   }

   public class TisPageData : TisTaggedData, ITisPageData
   {
      internal TisPageData(TisCollectionData collection, string name)
      {
         ParentCollection = collection;
         Name = name;
      }

      public string Name { get; }
      public int OrderInBatch => ParentCollection.Pages.Items.IndexOf(this);
      public ITisCollectionData ParentCollection { get; }
      public ITisFormData ParentForm { get; internal set; }
      public TisList<ITisFieldData> LinkedFields { get; } = new TisList<ITisFieldData>();
      public TisList<ITisFieldTableData> LinkedFieldTables { get; } = new TisList<ITisFieldTableData>();

      public void RemoveFieldLink(string name) => LinkedFields.Items.RemoveAll(field => field.Name == name);
      public void RemoveFieldTableLink(string name) => LinkedFieldTables.Items.RemoveAll(table => table.Name == name);
   }

   public class TisFormData : ITisFormData
   {
      internal TisFormData(TisCollectionData collection, string name)
      {
         ParentCollection = collection;
         Name = name;
      }

      public string Name { get; }
      public string FormType { get; set; } = string.Empty;
      public int OrderInBatch => ParentCollection.Forms.Items.IndexOf(this);
      public ITisCollectionData ParentCollection { get; }
      public TisList<ITisFieldData> Fields { get; } = new TisList<ITisFieldData>();
      public TisList<ITisFieldTableData> FieldTables { get; } = new TisList<ITisFieldTableData>();
      public TisList<ITisFieldGroupData> LinkedFieldGroups { get; } = new TisList<ITisFieldGroupData>();
      public TisList<ITisPageData> LinkedPages { get; } = new TisList<ITisPageData>();

      public TisFieldGroupData AddFieldGroup(string name)
      {
         var group = new TisFieldGroupData(this, name);
         LinkedFieldGroups.Items.Add(group);
         return group;
      }

      /// <summary>Adds a field table to this form, linked to the given page.</summary>
      public void AddFieldTable(string name, TisPageData page)
      {
         var table = new TisFieldTableData { Name = name };
         FieldTables.Items.Add(table);
         page.LinkedFieldTables.Items.Add(table);
      }

      public ITisFieldData get_Field(string name) => Fields.FirstOrDefault(field => field.Name == name);

      public void RemoveField(string name)
      {
         Fields.Items.RemoveAll(field => field.Name == name);
         foreach (TisFieldGroupData group in LinkedFieldGroups)
            group.LinkedFields.Items.RemoveAll(field => field.Name == name);
      }

      public void RemoveFieldTable(string name) => FieldTables.Items.RemoveAll(table => table.Name == name);
      public void RemoveFieldGroupLink(string name) => LinkedFieldGroups.Items.RemoveAll(group => group.Name == name);

      public void RemovePageLink(string name)
      {
         foreach (TisPageData page in LinkedPages.Where(page => page.Name == name).ToList())
         {
            LinkedPages.Items.Remove(page);
            if (page.ParentForm == this) page.ParentForm = null;
         }
      }

      public void AddPageLink(ITisPageData page)
      {
         LinkedPages.Items.Add(page);
         ((TisPageData)page).ParentForm = this;
      }
   }

   public class TisFieldGroupData : ITisFieldGroupData
   {
      private readonly TisFormData form;

      internal TisFieldGroupData(TisFormData form, string name)
      {
         this.form = form;
         Name = name;
      }

      public string Name { get; }
      public string FieldGroupType => Name;
      public TisList<ITisFieldData> LinkedFields { get; } = new TisList<ITisFieldData>();
      public TisSetupObject SetupFieldGroup { get; } = new TisSetupObject();

      /// <summary>Adds a field to this group and its form, linked to the given page.</summary>
      public TisFieldData AddField(string name, string contents, TisPageData page)
      {
         var field = new TisFieldData(this, form, page, name) { Contents = contents };
         LinkedFields.Items.Add(field);
         form.Fields.Items.Add(field);
         page?.LinkedFields.Items.Add(field);
         return field;
      }
   }

   public class TisFieldData : ITisFieldData
   {
      private readonly List<string> specialTags = new List<string>();

      internal TisFieldData(ITisFieldGroupData group, ITisFormData form, ITisPageData page, string name)
      {
         ParentFieldGroup = group;
         ParentForm = form;
         ParentPage = page;
         Name = name;
      }

      public string Name { get; }
      public string Contents { get; set; }
      public ITisPageData ParentPage { get; }
      public ITisFormData ParentForm { get; }
      public ITisFieldGroupData ParentFieldGroup { get; }
      public ITisCollectionData ParentCollection => ParentForm.ParentCollection;
      public ITisFieldParams SetupField => Setup;
      public TisFieldParams Setup { get; } = new TisFieldParams();

      public int NumberOfSpecialTags
      {
         get { return specialTags.Count; }
         set
         {
            while (specialTags.Count < value) specialTags.Add(string.Empty);
            if (specialTags.Count > value) specialTags.RemoveRange(value, specialTags.Count - value);
         }
      }

      public string get_SpecialTags(short index) => specialTags[index];
      public void set_SpecialTags(short index, string value) => specialTags[index] = value;
   }
}
