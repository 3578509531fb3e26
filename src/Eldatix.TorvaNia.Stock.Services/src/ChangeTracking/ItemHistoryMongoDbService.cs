/*
 * Finds history entries of one related entity kind for an item. It filters the untyped entry
 * collection on EntityType in the query, and on the state's relation field in memory.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.Tracking;
using Eldatix.TorvaNia.Infrastructure.NonSql;

namespace Eldatix.TorvaNia.Stock.Services.ChangeTracking
{
    /// <summary>
    /// Service to retrieve item history
    /// </summary>
    public class ItemHistoryMongoDbService: ItemHistoryService
    {
        public ItemHistoryMongoDbService(INonSqlClientFactory nonSqlClientFactory) : base(nonSqlClientFactory)
        {
        }

        protected override ChangeTrackingEntry[] GetHistoryOfRelatedEntity<T>(string id)
        {
            var entityName = typeof(T).Name;
            var relationField = entityName == "AssemblyItemRelation" ? "AssemblyId" : "ItemId";
            // InitialState is read as a dictionary when present, otherwise NewState, and its
            // relation field must equal id. If neither is a dictionary, null results and a
            // non-null id does not match.
            return Get().Where(x => x.EntityType == entityName)
                .AsEnumerable()
                .Where(x => (string)((x.InitialState ?? x.NewState) as IDictionary<string, object>)?[relationField] == id)
                .ToArray();
        }
    }
}
