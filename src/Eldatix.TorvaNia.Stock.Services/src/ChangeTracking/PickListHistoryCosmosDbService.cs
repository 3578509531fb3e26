using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Tracking;
using Eldatix.TorvaNia.Infrastructure.NonSql;
using Eldatix.TorvaNia.Stock.Contracts.ChangeTracking;

namespace Eldatix.TorvaNia.Stock.Services.ChangeTracking
{
    /// <summary>
    /// PickList history service backed by cosmos db implementation
    /// </summary>
    public class PickListHistoryCosmosDbService : PickListHistoryService
    {
        /// <summary>
        /// Cosmos implementation of change tracking data service
        /// </summary>
        /// <param name="nonSqlClientFactory">Client factory</param>
        public PickListHistoryCosmosDbService(INonSqlClientFactory nonSqlClientFactory) : base(nonSqlClientFactory)
        {
        }

        /// <summary>
        /// Getting a list of history of the related entity against the owner of the entity
        /// </summary>
        /// <typeparam name="T">Related entity to the pick list without Navigable properties</typeparam>
        /// <param name="listId">the id of the Pick List</param>
        protected override ChangeTrackingEntry[] GetHistoryOfRelatedEntity<T>(string listId)
        {
            // Query change feed documents where owner of the class is the PickList
            switch (typeof(T).Name)
            {
                // The switch uses the simple type name. Each case matches entries whose new or
                // initial state belongs to the list, so both creations and deletions are found.
                // The condition is part of the queryable expression and is evaluated by the
                // database query, not in memory.
                case nameof(PickListItemRelation):
                    return MakeChangeTrackingEntryEnumerablePlease(Get<PickListItemRelation>().Where(
                        x => x.NewState.PickListId == listId || x.InitialState.PickListId == listId));
                case nameof(PickListUserRelation):
                    return MakeChangeTrackingEntryEnumerablePlease(Get<PickListUserRelation>().Where(
                        x => x.NewState.PickListId == listId || x.InitialState.PickListId == listId));
                case nameof(PickListUserGroupRelation):
                    return MakeChangeTrackingEntryEnumerablePlease(Get<PickListUserGroupRelation>().Where(
                        x => x.NewState.PickListId == listId || x.InitialState.PickListId == listId));
                case nameof(PickListCARelation):
                    return MakeChangeTrackingEntryEnumerablePlease(Get<PickListCARelation>().Where(
                        x => x.NewState.PickListId == listId || x.InitialState.PickListId == listId));
                default:
                    // Only these four relation types are supported; any other T throws.
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// This function should not be exists, but you know, cosmos...
        /// </summary>
        /// <param name="query">Query of the typed change tracking entries</param>
        /// <typeparam name="T">The entity type of the relation without Navigable properties</typeparam>
        /// <returns>The converted enumerable list</returns>
        private static ChangeTrackingEntry[] MakeChangeTrackingEntryEnumerablePlease<T>(IQueryable<ChangeTrackingEntry<T>> query)
        {
            // AsEnumerable ends the database query, so the conversion to the untyped entry runs in
            // memory. ToArray runs the query at once, and the typed states are assigned to the
            // untyped properties as they are.
            return query.AsEnumerable().Select(x => new ChangeTrackingEntry
            {
                Id = x.Id,
                CosmosId = x.CosmosId,
                CorrelationId = x.CorrelationId,
                CustomerId = x.CustomerId,
                EntityId = x.EntityId,
                Operation = x.Operation,
                EntityType = x.EntityType,
                ChangedBy = x.ChangedBy,
                TimeStamp = x.TimeStamp,
                InitialState = x.InitialState,
                NewState = x.NewState
            }).ToArray();
        }
    }
}
