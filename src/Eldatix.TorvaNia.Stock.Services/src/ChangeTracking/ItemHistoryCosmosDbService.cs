/*
 * Reads the change history of entities that belong to one item from a store of typed
 * change-tracking entries. The override picks the entity kind by the simple name of T. It then
 * queries entries of that kind whose old or new state refers to the id, and flattens each match
 * into a ChangeTrackingEntry array through CreateChangeTrackingEntries.
 */
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.NonSql;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.Tracking;

// ReSharper disable once CheckNamespace
namespace Eldatix.TorvaNia.Stock.Services.ChangeTracking
{
    /// <summary>
    /// Service to retrieve item history
    /// </summary>
    public sealed class ItemHistoryCosmosDbService : ItemHistoryService
    {
        public ItemHistoryCosmosDbService(INonSqlClientFactory nonSqlClientFactory) : base(nonSqlClientFactory)
        {
        }

        protected override ChangeTrackingEntry[] GetHistoryOfRelatedEntity<T>(string id)
        {
            ChangeTrackingEntry[] result;

            // Only the simple type name is compared, so a type named Document from any namespace
            // takes the first branch. For example, T = Document queries Get<Document>() and maps
            // the matches to ChangeTrackingEntry.
            switch (typeof(T).Name)
            {
                case "Document":
                    // Both NewState and InitialState are checked, so an entry matches when the id
                    // appears only before or only after the change.
                    result = CreateChangeTrackingEntries<T, Document>(
                        Get<Document>().Where(x => x.NewState.ItemId == id || x.InitialState.ItemId == id));
                    break;

                case "ItemTranslation":
                    result = CreateChangeTrackingEntries<T, ItemTranslation>(
                        Get<ItemTranslation>().Where(x => x.NewState.ItemId == id || x.InitialState.ItemId == id));
                    break;

                case "SparePartRelation":
                    result = CreateChangeTrackingEntries<T, SparePartRelation>(
                        Get<SparePartRelation>().Where(x => x.NewState.ItemId == id || x.InitialState.ItemId == id));
                    break;

                // Assembly relations are matched on AssemblyId instead of ItemId, so here id is an
                // assembly id.
                case "AssemblyItemRelation":
                    result = CreateChangeTrackingEntries<T, AssemblyItemRelation>(
                        Get<AssemblyItemRelation>().Where(x => x.NewState.AssemblyId == id || x.InitialState.AssemblyId == id));
                    break;

                case "ItemDeviceAssignment":
                    result = CreateChangeTrackingEntries<T, ItemDeviceAssignment>(
                        Get<ItemDeviceAssignment>().Where(x => x.NewState.ItemId == id || x.InitialState.ItemId == id));
                    break;

                case "ItemLocationAssignment":
                    result = CreateChangeTrackingEntries<T, ItemLocationAssignment>(
                        Get<ItemLocationAssignment>().Where(x => x.NewState.ItemId == id || x.InitialState.ItemId == id));
                    break;

                case "ItemCustomFieldValue":
                    result = CreateChangeTrackingEntries<T, ItemCustomFieldValue>(
                        Get<ItemCustomFieldValue>().Where(x => x.NewState.ItemId == id || x.InitialState.ItemId == id));
                    break;

                // Any other type name throws NotSupportedException, so a new related entity kind
                // needs its own case.
                default:
                    throw new System.NotSupportedException();
            }

            return result;
        }

        /// <summary>
        /// AsEnumerable ends the provider query before the projection, so each fetched typed entry
        /// is copied field by field into a flat ChangeTrackingEntry in memory.
        /// </summary>
        private static ChangeTrackingEntry[] CreateChangeTrackingEntries<T, U>(
                                                        IQueryable<ChangeTrackingEntry<U>> query) =>
            query.AsEnumerable().Select(x => new ChangeTrackingEntry
            {
                Id = x.Id,
                Operation = x.Operation,
                EntityType = x.EntityType,
                ChangedBy = x.ChangedBy,
                TimeStamp = x.TimeStamp,
                InitialState = x.InitialState,
                NewState = x.NewState
            }).ToArray();
    }
}
