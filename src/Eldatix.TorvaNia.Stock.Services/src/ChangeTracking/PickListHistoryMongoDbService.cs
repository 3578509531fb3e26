/*
 * Finds change-tracking entries of one related entity type that belong to a pick list, by reading
 * the list id from each entry's stored state.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.AccessControl;
using Eldatix.TorvaNia.Domain.Model.Tracking;
using Eldatix.TorvaNia.Infrastructure.NonSql;

namespace Eldatix.TorvaNia.Stock.Services.ChangeTracking
{
    public class PickListHistoryMongoDbService : PickListHistoryService
    {
        public PickListHistoryMongoDbService(INonSqlClientFactory nonSqlClientFactory) : base(nonSqlClientFactory)
        {
        }

        protected override ChangeTrackingEntry[] GetHistoryOfRelatedEntity<T>(string listId)
        {
            var entityName = typeof(T).Name;
            // The type filter runs in the store query, and the state check runs in memory on
            // InitialState, or on NewState when InitialState is null.
            return Get().Where(x => x.EntityType == entityName)
                .AsEnumerable()
                .Where(x => (string)(((object)x.InitialState ?? x.NewState) as IDictionary<string, object>)?["PickListId"] == listId)
                .ToArray();
        }
    }
}
