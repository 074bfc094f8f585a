/*
 * Hooks the eFlow completion station so collections are put only when no field holds a value
 * flagged by Common.CheckWrongValueForExport. OnPrePutCollections first runs CheckWrongForValue
 * over every collection available through the client services module. That check logs the
 * offending field names, marks the matching data-entry fields as failed validation through
 * GetIDataField, and sets canPut. The put handler then tags each collection being put with the
 * Windows user name under IDOC. OnLogin only hands the module to the 3xEnter workaround.
 */
using System;
using System.Linq;
using TiS.Core.eFlowAPI;
using System.Data;

namespace CALLAREL.eFlow.Alvenix
{
    public class Completion : TiS.Core.eFlowAPI.Events.EventsAdapterCompletion
    {
        private void CheckWrongForValue(ITisClientServicesModule oCSM, ref bool canGet)
        {
            // Flattens collections to forms to fields; the scan covers
            // oCSM.Dynamic.AvailableCollections, not the array later passed to
            // OnPrePutCollections.
            var hasWrongValueFields =
                oCSM.Dynamic.AvailableCollections.Cast<ITisCollectionData>().SelectMany(
                    collection =>
                    collection.Forms.Cast<ITisFormData>().SelectMany(
                        form =>
                        form.Fields.Cast<ITisFieldData>().Where(field => Common.CheckWrongValueForExport(field.Contents)))
                            .ToArray());

            // The SelectMany query is deferred, so it is materialised once here for the count, the
            // names and the loop below.
            var hasWrongValueFieldsAsArray = hasWrongValueFields as ITisFieldData[] ?? hasWrongValueFields.ToArray();
            if (hasWrongValueFieldsAsArray.Count() > 0)
            {
                var nameOfFields = hasWrongValueFieldsAsArray.Select(x => x.Name);

                string result = string.Empty;

                // Guards Aggregate, which throws on an empty sequence; names A and B join into "A,
                // B".
                if (nameOfFields.Count() > 0)
                {
                    result = nameOfFields.Aggregate((x, y) => x + ", " + y);
                }

                string message = string.Format("Chyba! Nalezene chybne hodnoty v polich: {0}", result);
                Logger.writeError(oCSM, message);

                foreach (var field in hasWrongValueFieldsAsArray)
                {
                    // Null when no work unit is loaded or no batch matches; such a field is only
                    // logged.
                    TiS.DataEntry.DataAccess.Interfaces.IDataField dataField = GetIDataField(field);
                    if (dataField != null)
                    {
                        dataField.ValidStatus = TiS.DataEntry.DataAccess.Interfaces.ValidStatus.FailedValidation;
                    }
                }

                canGet = false;
            }
            else
                canGet = true;
        }

        public override void OnLogin(ITisClientServicesModule oCSM)
        {
          eFLOW.Completion_3xEnter_Workaround.SetFields(oCSM, "Alvenix");
        }

        public static TiS.DataEntry.DataAccess.Interfaces.IDataField GetIDataField(ITisFieldData field)
        {
            if (TiS.DataEntry.StationCreator.SingletonInstance.State.WorkUnit == null)
                return null;

            foreach (var batch in TiS.DataEntry.StationCreator.SingletonInstance.State.WorkUnit.WorkBatches)
            {
                if (batch.Name != field.ParentCollection.Name)
                    continue;

                // The group key drops the form-name prefix: form F1 with group F1_Head looks up
                // Head. Only the first batch whose name matches the collection is used.
                return
                    batch.Forms[field.ParentForm.Name].Groups[field.ParentFieldGroup.Name.Replace(field.ParentForm.Name + "_", string.Empty)]
                        .Fields[field.Name];
            }

            return null;
        }

        public override void OnPrePutCollections(ITisClientServicesModule csm, ITisCollectionDataArray collections, ref bool canPut)
        {
            try
            {
                CheckWrongForValue(csm, ref canPut);

                foreach (TisCollectionData collectionData in collections)
                {
                    collectionData.NamedUserTags["IDOC"] = Environment.UserName;
                }
            }
            catch (Exception exc)
            {
                Logger.writeError(csm, string.Format("Vznikla vyjimka pri PrePut:{0}", exc.Message));
                canPut = false;
            }

            base.OnPrePutCollections(csm, collections, ref canPut);
        }
    }
}
