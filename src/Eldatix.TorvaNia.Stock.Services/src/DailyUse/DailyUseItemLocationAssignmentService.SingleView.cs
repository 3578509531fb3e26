/*
 * Builds one read-only view of an item's assignment at a stock location by merging local daily-use
 * assignments with server assignments. Server records take their quantity, inventory and restock
 * data from a quantity table matched on id and version. Both sources are grouped by id so that one
 * record wins per id. Deleted winners are dropped, and serialized instance counts for the same
 * item and location are added before a single view is returned.
 */
using System;
using System.Data.Entity;
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;


namespace Eldatix.TorvaNia.Stock.Services.DailyUse {
    public partial class DailyUseItemLocationAssignmentService : StockEntityService<DailyUseItemLocationAssignment>,
        IDailyUseItemLocationAssignmentService {

        /// <summary>
        /// The optional rule narrows both assignment queries; without a rule, any result other than
        /// exactly one surviving view returns null.
        /// </summary>
        public ItemLocationAssignmentView GetView(string deviceId, string itemId, string stockLocationId, LocationAssignmentRule? locationAssignmentRule) {
            // Keyed by (assignment id, version), so a server record only gets quantity data stored
            // for its exact version; a missing key gives an empty group, and FirstOrDefault then
            // returns null.
            var quantities = _locationQuantityRepository.Get().AsNoTracking()
                .Where(x => x.ItemLocationAssignment.LocationId == stockLocationId &&
                            x.ItemLocationAssignment.ItemId == itemId)
                .Select(x => new {
                    x.ItemLocationAssignmentId,
                    x.LinkedEntityVersion,
                    x.Quantity,
                    x.LastInventory,
                    x.LastRestock,
                    x.ChangeReason
                }).ToLookup(x => (x.ItemLocationAssignmentId, x.LinkedEntityVersion));
            var assignments = Repository.Get().AsNoTracking().Where(x =>
                        x.LocationId == stockLocationId &&
                        x.ItemId == itemId);
            if (locationAssignmentRule != null) {
                assignments = assignments.Where(x => x.Rule == locationAssignmentRule.Value);
            }
            // Type 1 marks local records, and OrderVersion here is the linked server version. Both
            // projections must share member names, types and order, or Concat cannot combine the
            // two anonymous types.
            var dailyUseAssignments = assignments.AsEnumerable().Select(x => new {
                    x.Id, x.Version, x.Quantity, x.MaxQuantity, x.Rule, x.ItemId, x.LocationId, x.LastInventory,
                    x.LastRestock, x.ChangeReason, x.IsDeleted, x.PendingSynchronization, OrderVersion = x.LinkedEntityVersion,
                    Type = 1
                })
                .ToArray();
            var serverLocationAssignments = _itemLocationAssignmentRepository.Get().AsNoTracking().Where(x =>
                   x.LocationId == stockLocationId &&
                   x.ItemId == itemId);
            if (locationAssignmentRule != null) {
                serverLocationAssignments = serverLocationAssignments.Where(x => x.Rule == locationAssignmentRule.Value);
            }
            // A server record with no matching quantity data gets Quantity 0 and null inventory,
            // restock and reason values. Its own Version serves as its OrderVersion.
            var assignmentsFromServer = serverLocationAssignments.AsEnumerable()
                .Select(x => new {
                    Current = x,
                    Quantity = quantities[(x.Id, x.Version)]?
                        .FirstOrDefault()
                })
                .Select(x => new {
                    x.Current.Id, x.Current.Version, Quantity = x.Quantity?.Quantity ?? 0, x.Current.MaxQuantity,
                    x.Current.Rule, x.Current.ItemId, x.Current.LocationId, LastInventory = x.Quantity?.LastInventory,
                    LastRestock = x.Quantity?.LastRestock, ChangeReason = x.Quantity?.ChangeReason, x.Current.IsDeleted,
                    PendingSynchronization = false, OrderVersion = x.Current.Version,
                    Type = 0
                }).ToArray();
            var instances = _serializedItemInstanceService.GetSerializedInstancesCounts(deviceId, new[] { itemId }).ToArray();
            // Per id, a record pending synchronization wins first, then the higher OrderVersion,
            // then the local record on a tie. For example, a local record linked to version 3 and
            // not pending loses to a server record at version 4. EditVersion comes from the local
            // record when one exists, else from the first record in the group.
            var currentAssignments = dailyUseAssignments
                .Concat(assignmentsFromServer)
                .GroupBy(item => item.Id)
                .Select(group => new {
                    Current = group.OrderByDescending(item => item.PendingSynchronization)
                        .ThenByDescending(item => item.OrderVersion)
                        .ThenByDescending(item => item.Type)
                        .FirstOrDefault(),
                    EditVersion = (group.FirstOrDefault(item => item.Type == 1) ?? group.First()).Version
                });
            // The left join keeps assignments without serialized instances. Quantity 5 plus an
            // instance Count of 2 gives 7, while no instance leaves 5 with QuantityLocked 0 and
            // null SerialNumbers.
            var views = (from assignment in currentAssignments.Where(instance => !instance.Current.IsDeleted)
                         join instance in instances
                             on new { assignment.Current.ItemId, assignment.Current.LocationId }
                             equals new { instance.ItemId, instance.LocationId } into assignmentInstances
                         from instance in assignmentInstances.DefaultIfEmpty()
                         let quantity = assignment.Current.Quantity + (instance?.Count ?? 0)
                         let quantityLocked = instance?.LockedCount ?? 0
                         select new ItemLocationAssignmentView {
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
                             ChangeReason = assignment.Current.ChangeReason
                         }).ToArray();
            // With a rule, the views are already filtered by it, so this returns the first of
            // several matches, or null when none remain.
            if (views.Length != 1) {
                if (locationAssignmentRule == null) {
                    return null;
                }
                return views.FirstOrDefault(x => x.Rule == locationAssignmentRule);
            }
            return views[0];
        }
    }
}
