/*
 * Computes, per item-location assignment, a location and a total quantity that adds serialized
 * item counts to the assignment's own quantity. Each assignment is expanded into one row per
 * quantity record, the rows are grouped back by assignment id to pick a current row, deleted
 * assignments are dropped, and the rest are matched against serialized counts and stock locations.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Autofac;

using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Tasks;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse {
    public partial class DailyUseItemLocationAssignmentService : StockEntityService<DailyUseItemLocationAssignment>, IDailyUseItemLocationAssignmentService {

        /// <summary>
        /// Returns a lazily evaluated sequence, so the inputs are read again each time the result
        /// is enumerated.
        /// </summary>
        private static IEnumerable<(string Id, StockLocationView Location, int Quantity)> GetAssignmentQuantities(
            IEnumerable<(ItemLocationAssignment assignment, IEnumerable<ItemLocationQuantity> quantities)> assignmentQuantities,
            IEnumerable<SerializedItemCount> serializedCounts,
            IEnumerable<StockLocationView> stockLocations) {
            // DefaultIfEmpty keeps an assignment with no quantity records as one row with a null
            // quantity, and each field then falls back to the assignment's own value.
            var assignmentRows = assignmentQuantities.SelectMany(
                a => a.quantities.DefaultIfEmpty(),
                (a, quantity) => new {
                    Id = a.assignment.Id,
                    Version = a.assignment.Version,
                    Quantity = quantity?.Quantity ?? a.assignment.Quantity,
                    MaxQuantity = a.assignment.MaxQuantity,
                    Rule = a.assignment.Rule,
                    ItemId = a.assignment.ItemId,
                    LocationId = a.assignment.LocationId,
                    LastInventory = quantity?.LastInventory ?? a.assignment.LastInventory,
                    LastRestock = quantity?.LastRestock ?? a.assignment.LastRestock,
                    ChangeReason = quantity?.ChangeReason ?? a.assignment.ChangeReason,
                    IsDeleted = a.assignment.IsDeleted,
                    LotNumber = a.assignment.LotNumber,
                    PendingSynchronization = false,
                    OrderVersion = a.assignment.Version,
                    Type = 0
                });

            // Every row here has PendingSynchronization false and Type 0, so only OrderVersion
            // decides the order, and stable LINQ ordering keeps source order on ties. No row has
            // Type 1, so Version comes from the group's first row.
            var currentAssignments = assignmentRows.GroupBy(item => item.Id)
                .Select(
                    group => new {
                        Current = group.OrderByDescending(item => item.PendingSynchronization)
                            .ThenByDescending(item => item.OrderVersion)
                            .ThenByDescending(item => item.Type)
                            .FirstOrDefault(),
                        Version = (group.FirstOrDefault(item => item.Type == 1) ?? group.First()).Version
                    });

            // The location join is inner, so assignments whose location is not in stockLocations
            // are dropped. With a quantity of 5 and a serialized count of 3 the result is 8, and
            // with no matching count it is 5. Several matching counts yield several rows.
            var locationQuantities = from assignment in currentAssignments.Where(instance => !instance.Current.IsDeleted)
                            join instance in serializedCounts
                                on new { assignment.Current.ItemId, assignment.Current.LocationId }
                                equals new { instance.ItemId, instance.LocationId }
                                into instances
                            join location in stockLocations
                                on assignment.Current.LocationId
                                equals location.Id
                                into locations
                            from location in locations
                            from instance in instances.DefaultIfEmpty()
                            let quantity = assignment.Current.Quantity + (instance?.Count ?? 0)
                            select (Id: assignment.Current.Id, Location: location, Quantity: quantity);

            return locationQuantities;
        }

    }
}
