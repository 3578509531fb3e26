using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Tracking;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Services.Administration;

namespace Eldatix.TorvaNia.Stock.Services.ChangeTracking
{
    /// <summary>
    /// Builds pick list history entries from raw change tracking entries.
    /// Entries sharing a correlation id form a group that produces at most one result entry.
    /// </summary>
    internal static class PickListHistoryBuilder
    {
        private const string DeleteOperation = "Delete";
        private const string UpdateOperation = "Update";

        /// <summary>
        /// Builds pick list history entries.
        /// </summary>
        /// <param name="entries">Pick list relevant tracking entries in arbitrary order.</param>
        /// <returns>History entries ordered by occurrence time in ascending order. Items have a ClientPickList in both the Before and After properties.</returns>
        public static IReadOnlyCollection<ChangeTrackingEntry> Build(IEnumerable<ChangeTrackingEntry> entries)
        {
            var changes = new List<ChangeTrackingEntry>();
            var aggregate = new PickListAggregate();
            // This becomes true at the first group that contains a PickList entry and stays true.
            // Groups before that are skipped, and later groups are emitted even without a PickList
            // entry.
            var hasPickListChanged = false;

            foreach (var group in GroupByChangingPoint(Order(entries)))
            {
                // When a group holds several PickList entries, the last one in order supplies the
                // Id and Operation of the result.
                var pickListChange = group.LastOrDefault(x => x.EntityType == nameof(PickList));
                if (!hasPickListChanged && pickListChange == null)
                {
                    // Changes before the creation are ignored.
                    continue;
                }

                hasPickListChanged = true;
                // The snapshot is taken before the group is applied, so each result carries a
                // before and after state. It is null until a PickList state has been applied, and
                // again after a delete.
                var oldPickList = aggregate.ToClientPickList();
                foreach (var change in group)
                {
                    aggregate.Apply(change);
                }
                // Each group produces exactly one result entry. For a group that deletes the pick
                // list, the after state is null.
                changes.Add(CreateEntry(group, pickListChange, oldPickList, aggregate.ToClientPickList()));
            }

            return changes;
        }

        /// <summary>
        /// Orders entries by occurrence time in ascending order
        /// </summary>
        /// <param name="entries">Pick list relevant tracking entries in arbitrary order.</param>
        /// <returns>Entries ordered by time occurrence in ascending order, relations before the pick list at equal time</returns>
        private static IReadOnlyList<ChangeTrackingEntry> Order(IEnumerable<ChangeTrackingEntry> entries)
        {
            // The ordinal tie-breakers on type and id make the replay order the same on every run,
            // even when timestamps are equal.
            return entries
                .OrderBy(x => x.TimeStamp)
                .ThenBy(x => x.EntityType == nameof(PickList) ? 1 : 0) // Relations at the same time come before the PickList
                .ThenBy(x => x.EntityType, StringComparer.Ordinal)
                .ThenBy(x => x.Id, StringComparer.Ordinal)
                .ToArray();
        }

        /// <summary>
        /// Groups entries by their correlation id.
        /// Grouping keeps original organization and order of entries.
        /// </summary>
        /// <param name="ordered">Entries ordered by time ascending.</param>
        /// <returns>Enumerator groups entries by incremental change point.</returns>
        private static IEnumerable<IReadOnlyList<ChangeTrackingEntry>> GroupByChangingPoint(
            IReadOnlyList<ChangeTrackingEntry> ordered)
        {
            // Record last index for each correlation id
            var lastIndexOfCorrelation = new Dictionary<string, int>();
            // This first pass records the last position of each correlation id, so a group can
            // close only after its final member.
            for (var i = 0; i < ordered.Count; i++)
            {
                if (!string.IsNullOrEmpty(ordered[i].CorrelationId))
                {
                    lastIndexOfCorrelation[ordered[i].CorrelationId] = i;
                }
            }

            var changingPointGroup = new List<ChangeTrackingEntry>();
            for (var i = 0; i < ordered.Count; i++)
            {
                var entry = ordered[i];
                changingPointGroup.Add(entry);
                // A group closes at an entry with no correlation id or at the last entry of that
                // entry's correlation. Entries of other correlations collected before that point
                // stay in the same group. For example, A(c1), B(c1), C(none) yields [A, B] and
                // then [C].
                if (string.IsNullOrEmpty(entry.CorrelationId) || lastIndexOfCorrelation[entry.CorrelationId] == i)
                {
                    // A new list is started after each yield because Build keeps the yielded list.
                    yield return changingPointGroup;
                    changingPointGroup = new List<ChangeTrackingEntry>();
                }
            }
        }

        /// <summary>
        /// Creates a ChangeTrackingEntry for a changing point group
        /// </summary>
        /// <param name="group">Items to build</param>
        /// <param name="pickListChange">The change tracking entry of the pick list</param>
        /// <param name="oldState">Initial state of the pick list aggregate</param>
        /// <param name="state">New state of the pick list aggregate</param>
        private static ChangeTrackingEntry CreateEntry(IReadOnlyList<ChangeTrackingEntry> group, ChangeTrackingEntry pickListChange, ClientPickList oldState, ClientPickList state)
        {
            // The last entry of the group supplies time, user and ids; given Order, this is the
            // latest entry. Without a PickList entry, the Id is built as "Update_PickList_"
            // followed by the CosmosId.
            var source = group[group.Count - 1];
            return new ChangeTrackingEntry
            {
                Id = pickListChange?.Id ?? $"{UpdateOperation}_{nameof(PickList)}_{source.CosmosId}",
                CosmosId = source.CosmosId,
                CorrelationId = source.CorrelationId,
                CustomerId = source.CustomerId,
                EntityId = state?.Id ?? oldState?.Id,
                EntityType = nameof(PickList),
                ChangedBy = source.ChangedBy,
                TimeStamp = source.TimeStamp,
                Operation = pickListChange?.Operation ?? UpdateOperation,
                InitialState = oldState,
                NewState = state
            };
        }

        private static bool IsDelete(ChangeTrackingEntry entry)
        {
            // The match is case-insensitive. Any other operation is applied as a create or update.
            return string.Equals(entry.Operation, DeleteOperation, StringComparison.OrdinalIgnoreCase);
        }

        private static T Deserialize<T>(object state) where T : class
        {
            // The state is converted into T through a JSON round trip whatever its runtime type; a
            // null state gives null.
            return state == null ? null : JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(state));
        }

        /// <summary>
        /// Replays one pick list with its user, user group and CA relations. Entries of any other
        /// type, including item relations, are ignored by Apply.
        /// </summary>
        private sealed class PickListAggregate
        {
            private readonly List<PickListUserRelation> _userRelations = new List<PickListUserRelation>();
            private readonly List<PickListUserGroupRelation> _userGroupRelations = new List<PickListUserGroupRelation>();
            private readonly List<PickListCARelation> _caRelations = new List<PickListCARelation>();
            private PickList _pickList;

            public void Apply(ChangeTrackingEntry entry)
            {
                switch (entry.EntityType)
                {
                    case nameof(PickList):
                        ApplyPickList(entry);
                        break;
                    case nameof(PickListUserRelation):
                        ApplyRelation(_userRelations, entry);
                        break;
                    case nameof(PickListUserGroupRelation):
                        ApplyRelation(_userGroupRelations, entry);
                        break;
                    case nameof(PickListCARelation):
                        ApplyRelation(_caRelations, entry);
                        break;
                }
            }

            public ClientPickList ToClientPickList()
            {
                if (_pickList == null)
                {
                    return null;
                }

                // Fresh copies are assigned on each call, so later Apply calls do not change the
                // lists of an earlier snapshot.
                _pickList.UserRelations = _userRelations.ToList();
                _pickList.UserGroupRelations = _userGroupRelations.ToList();
                _pickList.CARelations = _caRelations.ToList();

                return AdministrationPickListService.Transform(_pickList, false);
            }

            private void ApplyPickList(ChangeTrackingEntry entry)
            {
                // A delete clears the list and all relations. Until a new PickList state arrives,
                // ToClientPickList returns null even if relations are applied afterwards.
                if (IsDelete(entry))
                {
                    _pickList = null;
                    _userRelations.Clear();
                    _userGroupRelations.Clear();
                    _caRelations.Clear();
                    return;
                }

                var pickList = Deserialize<PickList>(entry.NewState);
                // An entry without a new state leaves the previous pick list unchanged.
                if (pickList == null)
                {
                    return;
                }

                if (string.IsNullOrEmpty(pickList.Id))
                {
                    pickList.Id = entry.EntityId;
                }

                // The whole pick list is replaced, while relations are held separately, so they
                // survive a pick list update.
                _pickList = pickList;
            }

            private static void ApplyRelation<T>(List<T> relations, ChangeTrackingEntry entry) where T : PickListRelation
            {
                if (IsDelete(entry))
                {
                    // The id comes from the initial state, or else from the entity id. An unknown
                    // id removes nothing.
                    var relationToDelete = Deserialize<T>(entry.InitialState);
                    var deletedId = GetRelationId(entry, relationToDelete);
                    if (!string.IsNullOrEmpty(deletedId))
                    {
                        relations.RemoveAll(x => x.Id == deletedId);
                    }

                    return;
                }

                var relation = Deserialize<T>(entry.NewState);
                if (relation == null)
                {
                    return;
                }

                // The same id rule as for deletes is used here, so an add and a later delete refer
                // to the same relation.
                relation.Id = GetRelationId(entry, relation);
                // A relation without any id is not recorded.
                if (string.IsNullOrEmpty(relation.Id))
                {
                    return;
                }

                // This is an upsert by id: a repeated id replaces the earlier state in place
                // rather than adding a duplicate.
                var existingIndex = relations.FindIndex(x => x.Id == relation.Id);
                if (existingIndex < 0)
                {
                    relations.Add(relation);
                }
                else
                {
                    relations[existingIndex] = relation;
                }
            }

            private static string GetRelationId(ChangeTrackingEntry entry, PickListRelation state)
            {
                return !string.IsNullOrEmpty(state?.Id) ? state.Id : entry.EntityId;
            }
        }
    }
}
