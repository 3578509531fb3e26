/*
 * Merges daily-use item location assignment versions into one view per assignment Id, for use by
 * DailyUseItemLocationAssignmentService. Each helper projects the assignments, groups them by Id,
 * and takes the highest-ranked version as current. It skips a group whose current version is
 * deleted. It then left-joins serialized item counts on ItemId and LocationId. The second helper
 * also left-joins stock locations and carries the lot number. Both return deferred LINQ queries,
 * so the inputs are enumerated each time a result is enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class DailyUseItemLocationAssignmentService
        : StockEntityService<DailyUseItemLocationAssignment>, IDailyUseItemLocationAssignmentService
    {
        /// <summary>
        /// Returns one view per non-deleted assignment Id, or one per matching serialized count
        /// when several counts share its ItemId and LocationId. Empty assignments give an empty
        /// result.
        /// </summary>
        private static IEnumerable<ItemLocationAssignmentView> CurrentVersions(
            IEnumerable<DailyUseItemLocationAssignment> assignments,
            IEnumerable<SerializedItemCount> serializedCounts)
        {
            // Every projected version gets Type 1. The Type tie-break and the Type == 1 lookup
            // below therefore never tell versions apart.
            var versions = assignments.Select(x => new
                                                   {
                                                       x.Id,
                                                       x.Version,
                                                       x.Quantity,
                                                       x.MaxQuantity,
                                                       x.Rule,
                                                       x.ItemId,
                                                       x.LocationId,
                                                       x.LastInventory,
                                                       x.LastRestock,
                                                       x.ChangeReason,
                                                       x.IsDeleted,
                                                       x.PendingSynchronization,
                                                       OrderVersion = x.LinkedEntityVersion,
                                                       Type = 1
                                                   });

            // A group's versions are sorted by PendingSynchronization descending, then by
            // LinkedEntityVersion descending. OrderBy is stable, so exact ties keep input order.
            // Groups are never empty, so Current is never null. EditVersion is the Version of the
            // group's first version in input order, which need not be Current. For example, if
            // inputs with Version 4 and then 7 share an Id and the second has the higher
            // LinkedEntityVersion, Current is the second but EditVersion is 4.
            var currentAssignments = versions
                .GroupBy(item => item.Id)
                .Select(group => new
                                 {
                                     Current = group.OrderByDescending(item => item.PendingSynchronization)
                                                    .ThenByDescending(item => item.OrderVersion)
                                                    .ThenByDescending(item => item.Type)
                                                    .FirstOrDefault(),
                                     EditVersion = (group.FirstOrDefault(item => item.Type == 1) ?? group.First()).Version
                                 });

            // Deletion is judged only on the chosen version. A deleted current version hides the
            // whole Id even when older versions are not deleted.
            var activeAssignments = currentAssignments.Where(instance => !instance.Current.IsDeleted);

            // The group join with DefaultIfEmpty is a left outer join. Assignments without
            // serialized counts still appear, with instance null. For example, Quantity 3 and a
            // matching Count 2 give 5 with that count's LockedCount. With no match the result is
            // 3, QuantityLocked is 0 and SerialNumbers is null.
            return from assignment in activeAssignments
                   join instance in serializedCounts
                       on new { assignment.Current.ItemId, assignment.Current.LocationId }
                       equals new { instance.ItemId, instance.LocationId }
                       into instances
                   from instance in instances.DefaultIfEmpty()
                   let quantity = assignment.Current.Quantity + (instance?.Count ?? 0)
                   let quantityLocked = instance?.LockedCount ?? 0
                   select new ItemLocationAssignmentView
                          {
                              // Every field except Version comes from the chosen version. Version
                              // uses EditVersion, which can belong to a different version of the
                              // same Id.
                              Id = assignment.Current.Id,
                              Version = assignment.EditVersion,
                              Quantity = quantity,
                              QuantityLocked = quantityLocked,
                              SerialNumbers = instance?.SerialNumbers,
                              MaxQuantity = assignment.Current.MaxQuantity,
                              Rule = assignment.Current.Rule,
                              ItemId = assignment.Current.ItemId,
                              LocationId = assignment.Current.LocationId,
                              LastInventory = assignment.Current.LastInventory,
                              LastRestock = assignment.Current.LastRestock,
                              ChangeReason = assignment.Current.ChangeReason,
                          };
        }

        /// <summary>
        /// Uses the same merge as CurrentVersions and also attaches the stock location and the lot
        /// number of the chosen version.
        /// </summary>
        private static IEnumerable<ItemLocationAssignmentView> CurrentVersionsAtLocations(
            IEnumerable<DailyUseItemLocationAssignment> assignments,
            IEnumerable<SerializedItemCount> serializedCounts,
            IEnumerable<StockLocationView> stockLocations)
        {
            // LotNumber is projected here so the chosen version's lot can be put on the view.
            var versions = assignments.Select(assignment => new
                                                            {
                                                                assignment.Id,
                                                                assignment.Version,
                                                                assignment.Quantity,
                                                                assignment.MaxQuantity,
                                                                assignment.Rule,
                                                                assignment.ItemId,
                                                                assignment.LocationId,
                                                                assignment.LastInventory,
                                                                assignment.LastRestock,
                                                                assignment.ChangeReason,
                                                                assignment.IsDeleted,
                                                                assignment.LotNumber,
                                                                assignment.PendingSynchronization,
                                                                OrderVersion = assignment.LinkedEntityVersion,
                                                                Type = 1
                                                            });

            // Picks the version the same way as CurrentVersions: PendingSynchronization first,
            // then linked entity version. EditVersion again comes from the first version in input
            // order.
            var currentAssignments = versions
                .GroupBy(item => item.Id)
                .Select(group => new
                                 {
                                     Current = group.OrderByDescending(item => item.PendingSynchronization)
                                                    .ThenByDescending(item => item.OrderVersion)
                                                    .ThenByDescending(item => item.Type)
                                                    .FirstOrDefault(),
                                     EditVersion = (group.FirstOrDefault(item => item.Type == 1) ?? group.First()).Version
                                 });

            // The deleted filter comes before both joins. Each left join adds one row per match.
            // For example, two matching stock locations and three matching counts give six rows
            // for one assignment. With no matches there is one row with a null Location and the
            // plain Quantity.
            return from assignment in currentAssignments
                   where !assignment.Current.IsDeleted
                   join instance in serializedCounts
                       on new { assignment.Current.ItemId, assignment.Current.LocationId }
                       equals new { instance.ItemId, instance.LocationId }
                       into instances
                   join location in stockLocations
                       on assignment.Current.LocationId equals location.Id
                       into locations
                   from location in locations.DefaultIfEmpty()
                   from instance in instances.DefaultIfEmpty()
                   let quantity = assignment.Current.Quantity + (instance?.Count ?? 0)
                   select new ItemLocationAssignmentView
                          {
                              // QuantityLocked is not set here, unlike in CurrentVersions.
                              // Location is the joined StockLocationView, or null when no stock
                              // location has the assignment's LocationId.
                              Id = assignment.Current.Id,
                              Version = assignment.EditVersion,
                              SerialNumbers = instance?.SerialNumbers,
                              Quantity = quantity,
                              MaxQuantity = assignment.Current.MaxQuantity,
                              Rule = assignment.Current.Rule,
                              ItemId = assignment.Current.ItemId,
                              LocationId = assignment.Current.LocationId,
                              LastInventory = assignment.Current.LastInventory,
                              LastRestock = assignment.Current.LastRestock,
                              ChangeReason = assignment.Current.ChangeReason,
                              Location = location,
                              LotNumber = assignment.Current.LotNumber,
                          };
        }
    }
}
