/*
 * Builds the change history of one pick list from change-tracking entries and cuts each entry down
 * to the property changes worth showing. The list's own entries and those of its user, user group
 * and cost allocation relations pass through PickListHistoryBuilder, and item relation entries are
 * added after that. GetList turns entries into views with grouped change names, and GetDetail
 * returns one entry by id under the same visibility rule.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.Tracking;
using Eldatix.TorvaNia.Domain.Services.Tracking;
using Eldatix.TorvaNia.Infrastructure.NonSql;
using Eldatix.TorvaNia.Stock.Contracts.ChangeTracking;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;

namespace Eldatix.TorvaNia.Stock.Services.ChangeTracking
{
    public abstract class PickListHistoryService : ChangeTrackingEntryService, IPickListHistoryService
    {
        /// <summary>
        /// Group label for every change whose name starts with "Filter.".
        /// </summary>
        private const string FilterChanged = "Filters";
        /// <summary>
        /// Serves both as a prefix to match and as the group label for cost allocation changes.
        /// </summary>
        private const string CostAllocationChanged = "CostAllocation";

        /// <summary>
        /// Property names dropped from PickList differences, so an entry that changed only these
        /// shows no changes and is hidden.
        /// </summary>
        private static readonly HashSet<string> ExcludedPickListStateDifferenceProperties = new HashSet<string> {
            nameof(ClientPickList.InvalidReason),
            nameof(PickList.IsDeleted),
            nameof(PickList.Status)
        };

        private static readonly HashSet<string> ExcludedPickListItemRelationStateDifferenceProperties = new HashSet<string> {
            nameof(PickListItemRelation.IsDeleted),
            nameof(PickListItemRelation.PickedQuantity),
            nameof(PickListItemRelation.PickListId)
        };

        protected abstract ChangeTrackingEntry[] GetHistoryOfRelatedEntity<T>(string listId);

        public PickListHistoryService(INonSqlClientFactory nonSqlClientFactory) : base(nonSqlClientFactory)
        {
        }

        public IReadOnlyCollection<PickListHistoryListView> GetList(string listId)
        {
            var entities = GetPickListChangeEntries(listId);
            var items = GetHistoryOfRelatedEntity<PickListItemRelation>(listId);

            // Item relation entries skip the builder and are appended after it. Each entry's
            // differences are computed once, kept whole as DetailChanges and grouped as Changes,
            // and entries with no changes are dropped.
            return entities
               .Cast<ChangeTrackingEntry>()
               .Concat(items)
               .Select(x => new { Entry = x, Changes = GetStateDifferences(x) })
               .Select(x => new PickListHistoryListView
                {
                    Id = x.Entry.Id,
                    EntityType = x.Entry.EntityType,
                    Operation = x.Entry.Operation,
                    UserName = x.Entry.ChangedBy,
                    TimeStamp = x.Entry.TimeStamp,
                    DetailChanges = x.Changes,
                    Changes = GetGroupedStateDifferences(x.Changes)
                })
               .Where(x => x.Changes.Any())
               .ToArray();
        }

        private IReadOnlyCollection<ChangeTrackingEntry> GetPickListChangeEntries(string pickListId)
        {
            // The list's own entries match by EntityId, while relation entries are found through
            // the pick list id in their state.
            var entities = Get().Where(x => x.EntityType == nameof(PickList)).Where(x => x.EntityId == pickListId).ToArray();
           
            var users = GetHistoryOfRelatedEntity<PickListUserRelation>(pickListId);
            var groups = GetHistoryOfRelatedEntity<PickListUserGroupRelation>(pickListId);
            var costAllocations = GetHistoryOfRelatedEntity<PickListCARelation>(pickListId);

            var changeEntities = new List<ChangeTrackingEntry>();

            changeEntities.AddRange(entities);
            changeEntities.AddRange(users);
            changeEntities.AddRange(groups);
            changeEntities.AddRange(costAllocations);

            // The builder receives the list, user, group and cost allocation entries together, and
            // both public methods use its result.
            return PickListHistoryBuilder.Build(changeEntities.ToArray());
        }

        protected override IEnumerable<string> UpdateStateDifferences(ChangeTrackingEntry entry, IEnumerable<string> differences)
        {
            // Only PickList and PickListItemRelation entries lose excluded properties, and other
            // types reach the array step unchanged.
            switch (entry.EntityType)
            {
                case nameof(PickList):
                    differences = differences.Where(x => !ExcludedPickListStateDifferenceProperties.Contains(x));
                    break;

                case nameof(PickListItemRelation):
                    differences = differences.Where(x => !ExcludedPickListItemRelationStateDifferenceProperties.Contains(x));
                    break;
            }

            differences = UpdateArrayDifferences(differences);
            return base.UpdateStateDifferences(entry, differences);
        }

        /// <summary>
        /// Searches the same entries as GetList and returns null both for an unknown id and for an
        /// entry without differences, so entries hidden from the list stay hidden here.
        /// </summary>
        public ChangeTrackingEntry GetDetail(string listId, string historyId)
        {
            var entities = GetPickListChangeEntries(listId);
            var items = GetHistoryOfRelatedEntity<PickListItemRelation>(listId);

            var history = entities
               .Concat(items)
               .AsEnumerable()
               .FirstOrDefault(x => x.Id == historyId);

            if (history == null)
            {
                return null;
            }

            if (!GetStateDifferences(history).Any())
            {
                return null;
            }

            return history;
        }

        /// <summary>
        /// Collapses filter and cost allocation changes into one label each, at the first place one
        /// occurs. For example, [Filter.A, Name, CostAllocationSetId, Filter.B] gives [Filters,
        /// Name, CostAllocation]. Other names are copied in order, duplicates included.
        /// </summary>
        private IReadOnlyCollection<string> GetGroupedStateDifferences(IReadOnlyCollection<string> changes)
        {
            var result = new List<string>();
            foreach (var change in changes)
            {
                if (change.StartsWith("Filter."))
                {
                    if (result.Contains(FilterChanged) == false)
                        result.Add(FilterChanged);
                }
                else if (change.StartsWith(CostAllocationChanged) || change.StartsWith("CostAllocationSetId"))
                {
                    if (result.Contains(CostAllocationChanged) == false)
                        result.Add(CostAllocationChanged);
                }
                else
                {
                    result.Add(change);
                }
            }
            return result;
        }
    }
}
