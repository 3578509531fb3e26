/*
 * Builds the in-memory list of item-location assignment views for a device by merging two sources
 * that share assignment Ids: locally edited daily-use assignments, and synchronized item-location
 * assignments whose quantity comes from a separate location-quantity table. Both sources get the
 * same filters, are limited to locations returned for the device, are shaped into one row type and
 * are grouped by Id. Each group yields one current row. Serialized-instance counts, the item and
 * the location are then attached before the capability filter and ordering.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class DailyUseItemLocationAssignmentService : StockEntityService<Eldatix.TorvaNia.Stock.DailyUse.DailyUseItemLocationAssignment>, IDailyUseItemLocationAssignmentService
    {
        /// <summary>
        /// A null itemIds or id, or an empty locationId, applies no filter on that field.
        /// includeAllLocations skips the device capability check, and includeRelatedEntities set to
        /// false leaves Item null on every view.
        /// </summary>
        private IQueryable<ItemLocationAssignmentView> GetEntitiesViews(string id, string deviceId, string[] itemIds, string locationId, bool includeLocked, bool includeAllLocations, bool includeRelatedEntities = true)
        {
            // Loaded whole and unfiltered because it is joined in memory to the synchronized
            // assignments below.
            var dailyUseLocationQuantities =
                _locationQuantityRepository.Get().AsNoTracking().ToArray();

            // Keyed by location Id. It decides which assignments survive and supplies each view's
            // Location.
            var allLocations = _dailyUseStockLocationService.GetEntitiesIncludedViews(deviceId).ToDictionary(x => x.Id);

            var dailyUseAssignments = Repository.Get().AsNoTracking();

            // The same three filters are repeated on the synchronized repository below so both
            // sources cover matching rows.
            if (itemIds != null)
            {
                dailyUseAssignments = dailyUseAssignments.Where(assignment => itemIds.Contains(assignment.ItemId));
            }
            if (!string.IsNullOrEmpty(locationId))
            {
                dailyUseAssignments = dailyUseAssignments.Where(assignment => assignment.LocationId == locationId);
            }
            if (id != null)
            {
                dailyUseAssignments = dailyUseAssignments.Where(assignment => assignment.Id == id);
            }

            // Type 1 marks a daily-use row. Both projections list the same members with the same
            // names, types and order, so Concat can combine them into one anonymous type. A change
            // to one projection must be mirrored in the other.
            var dailyUseAssignmentsWithQuantity = dailyUseAssignments
                .ToArray()
                .Select(assignment => new
                {
                    Id = assignment.Id,
                    Version = assignment.Version,
                    Quantity = assignment.Quantity,
                    MaxQuantity = assignment.MaxQuantity,
                    Rule = assignment.Rule,
                    ItemId = assignment.ItemId,
                    LocationId = assignment.LocationId,
                    LastInventory = assignment.LastInventory,
                    LastRestock = assignment.LastRestock,
                    ChangeReason = assignment.ChangeReason,
                    IsDeleted = assignment.IsDeleted,
                    LotNumber = assignment.LotNumber,
                    PendingSynchronization = assignment.PendingSynchronization,
                    OrderVersion = assignment.LinkedEntityVersion,
                    Type = 1
                })
                .Where(x => allLocations.ContainsKey(x.LocationId))
                .ToArray();

            var itemLocationAssignments = _itemLocationAssignmentRepository.Get().AsNoTracking();

            if (itemIds != null)
            {
                itemLocationAssignments = itemLocationAssignments.Where(assignment => itemIds.Contains(assignment.ItemId));
            }
            if (!string.IsNullOrEmpty(locationId))
            {
                itemLocationAssignments = itemLocationAssignments.Where(assignment => assignment.LocationId == locationId);
            }
            if (id != null)
            {
                itemLocationAssignments = itemLocationAssignments.Where(assignment => assignment.Id == id);
            }

            // This is a left join of the assignment's Id and Version against the quantity's
            // assignment Id and LinkedEntityVersion. An assignment without a matching quantity
            // keeps Quantity 0, and several matches give one row each. These rows are never
            // pending and carry Type 0.
            var synchronizedAssignments = itemLocationAssignments
                .ToArray()
                .GroupJoin(dailyUseLocationQuantities, assignment => new { assignment.Id, assignment.Version }, quantity => new { Id = quantity.ItemLocationAssignmentId, Version = quantity.LinkedEntityVersion }, (assignment, quantities) => new { assignment, quantities })
                .SelectMany(a => a.quantities.DefaultIfEmpty(), (a, quantity) => new
                {
                    a.assignment.Id,
                    a.assignment.Version,
                    Quantity = quantity?.Quantity ?? 0,
                    a.assignment.MaxQuantity,
                    a.assignment.Rule,
                    a.assignment.ItemId,
                    a.assignment.LocationId,
                    a.assignment.LastInventory,
                    a.assignment.LastRestock,
                    a.assignment.ChangeReason,
                    a.assignment.IsDeleted,
                    a.assignment.LotNumber,
                    PendingSynchronization = false,
                    OrderVersion = quantity?.LinkedEntityVersion,
                    Type = 0
                })
                .Where(x => allLocations.ContainsKey(x.LocationId))
                .ToArray();

            // Grouping by Id puts a daily-use row together with its synchronized counterpart.
            // Daily-use rows come first within each group because they were concatenated first.
            var assignments = dailyUseAssignmentsWithQuantity.Concat(synchronizedAssignments).GroupBy(x => x.Id).ToArray();

            // With no item filter given, item Ids are derived from the results only when there are
            // fewer than 1000 groups. Otherwise itemIds stays null for the lookups below.
            if (itemIds == null && assignments.Length < 1000)
            {
                itemIds = assignments.SelectMany(x => x.Select(y => y.ItemId)).Distinct().ToArray();
            }

            // includeLocked chooses whether instances locked for service are included in the
            // counts.
            var serializedInstances = includeLocked
                ? _serializedItemInstanceService.GetSerializedInstancesCounts(deviceId, itemIds).ToArray()
                : _serializedItemInstanceService.GetSerializedInstancesNotLockedForServiceCounts(deviceId, itemIds).ToArray();

            var allItems = new Dictionary<string, Item>();
            if (includeRelatedEntities)
            {
                var itemQuery = _itemRepository.Get().AsNoTracking();

                // itemIds?.Length < 1000 is false when itemIds is null, so all items are loaded
                // then. All items are also loaded when 1000 or more Ids were supplied.
                if (itemIds?.Length < 1000)
                {
                    itemQuery = itemQuery.Where(item => itemIds.Contains(item.Id));
                }

                allItems = itemQuery.ToDictionary(x => x.Id);
            }

            // Current prefers a pending row, then the higher OrderVersion, then Type 1 over Type
            // 0. For example, a non-pending daily-use row with OrderVersion 4 loses to a
            // synchronized row with OrderVersion 5. Version comes from the group's daily-use row
            // if there is one, otherwise from its first row. Groups whose current row is deleted
            // are dropped. Serialized counts are left-joined on item and location, so Quantity 3
            // plus Count 2 gives 5, and with no match the added count and the locked count are 0.
            // Location cannot be null here because both sources were filtered to allLocations
            // keys.
            return
                assignments
                    .Select(group => new
                    {
                        Current = group
                            .OrderByDescending(instance => instance.PendingSynchronization)
                            .ThenByDescending(instance => instance.OrderVersion)
                            .ThenByDescending(instance => instance.Type)
                            .FirstOrDefault(),
                        EditVersion = (group.FirstOrDefault(instance => instance.Type == 1) ?? group.First()).Version
                    })
                    .Where(instance => !instance.Current.IsDeleted)
                    .GroupJoin(serializedInstances, assignment => new { assignment.Current.ItemId, assignment.Current.LocationId }, instance => new { instance.ItemId, instance.LocationId }, (assignment, instances) => new { assignment, instances })
                    .SelectMany(a => a.instances.DefaultIfEmpty(), (a, instance) => new { a, instance })
                    .Select(a => new
                    {
                        a,
                        quantity = a.a.assignment.Current.Quantity + (a.instance?.Count ?? 0)
                    })
                    .Select(a => new
                    {
                        a,
                        quantityLocked = a.a.instance?.LockedCount ?? 0
                    })
                    .Select(a =>
                        new ItemLocationAssignmentView()
                        {
                            Id = a.a.a.a.assignment.Current.Id,
                            Version = a.a.a.a.assignment.EditVersion,
                            Quantity = a.a.quantity,
                            QuantityLocked = a.quantityLocked,
                            SerialNumbers = a.a.a.instance?.SerialNumbers,
                            MaxQuantity = a.a.a.a.assignment.Current.MaxQuantity,
                            Rule = a.a.a.a.assignment.Current.Rule,
                            ItemId = a.a.a.a.assignment.Current.ItemId,
                            LocationId = a.a.a.a.assignment.Current.LocationId,
                            LastInventory = a.a.a.a.assignment.Current.LastInventory,
                            LastRestock = a.a.a.a.assignment.Current.LastRestock,
                            ChangeReason = a.a.a.a.assignment.Current.ChangeReason,
                            Item = allItems.ContainsKey(a.a.a.a.assignment.Current.ItemId) ? allItems[a.a.a.a.assignment.Current.ItemId] : null,
                            Location = allLocations.ContainsKey(a.a.a.a.assignment.Current.LocationId) ? allLocations[a.a.a.a.assignment.Current.LocationId] : null,
                            LotNumber = a.a.a.a.assignment.Current.LotNumber
                        }).Where(x => includeAllLocations || x.Location.StorageDevice.Capabilities.HasFlag(Eldatix.TorvaNia.Stock.Lookups.StorageDeviceCapability.ShowLocations) || x.Location.StorageDevice.Capabilities.HasFlag(Eldatix.TorvaNia.Stock.Lookups.StorageDeviceCapability.NotShowLocations)).OrderForQuantities().AsQueryable();
        }
    }
}
