/*
 * Builds the serialized item instance views visible to one device by merging base serialized
 * instance records (Type 0) with this service's daily-use records (Type 1). Both sources are
 * narrowed by item, by the device's stock locations and by serial numbers, then projected to one
 * shape. They are grouped by Id so one current record per instance survives. Deleted, scrapped and
 * cancelled instances are dropped, and survivors are joined to their location and item.
 */
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class DailyUseSerializedItemInstanceService : StockEntityService<DailyUseSerializedItemInstance>, IDailyUseSerializedItemInstanceService
    {
        /// <summary>
        /// The result is an array wrapped by AsQueryable, so any further query a caller composes on
        /// it runs in memory.
        /// </summary>
        public IQueryable<SerializedItemInstanceView> GetEntitiesIncludedViews(string deviceId, SerializedItemInstanceFilter filter)
        {
            // Locations are materialized once because they supply the allowed location ids and
            // also form the right side of the location join at the end.
            var locations = _dailyUseStockLocationService.GetEntitiesIncludedViews(deviceId).ToArray();
            // The HashSet gives fast lookups in the location predicates and is also passed to
            // Filter itself.
            var locationsIds = new HashSet<string>(locations.Select(x => x.Id));
            // Only serialized items are loaded, and the final item join drops any instance whose
            // item is not in this set.
            var unconfirmedItems = _itemRepository.Get().Where(x => x.IsSerialized);
            var unconfirmedInstances = _serializedItemInstanceRepository.Get();
            var instances = Repository.Get();

            // A null filter or null ItemId applies no item restriction; otherwise all three
            // queries are narrowed before anything is materialized.
            if (filter?.ItemId != null)
            {
                unconfirmedItems = unconfirmedItems.Where(x => x.Id == filter.ItemId);
                unconfirmedInstances = unconfirmedInstances.Where(x => x.ItemId == filter.ItemId);
                instances = instances.Where(x => x.ItemId == filter.ItemId);
            }

            // Items are materialized here so the later in-memory join does not run this query
            // again.
            var items = unconfirmedItems.ToArray();
            // Instances with no stock location are kept along with those at the device's
            // locations. OrderVersion takes the record's own Version here, whereas the daily-use
            // projection uses LinkedEntityVersion. Both anonymous types share property names,
            // types and order, so they are one type and can be concatenated below.
            var unconfirmed = unconfirmedInstances
                .Filter(
                    locationsIds,
                    instance => instance.StockLocationId == null || locationsIds.Contains(instance.StockLocationId),
                    instance => new
                    {
                        Id = instance.Id,
                        Version = instance.Version,
                        IsDeleted = instance.IsDeleted,
                        SerialNumber = instance.SerialNumber,
                        LastService = instance.LastService,
                        InstanceStatus = instance.InstanceStatus,
                        DueDate = instance.DueDate,
                        TargetServiceDate = instance.TargetServiceDate,
                        ToolLifeConsumed = instance.ToolLifeConsumed,
                        ItemId = instance.ItemId,
                        StockLocationId = instance.StockLocationId,
                        CreatedOn = instance.CreatedOn,
                        LotNumber = instance.LotNumber,
                        OrderVersion = instance.Version,
                        Type = 0
                    },
                    instance => instance.StockLocationId == null || locationsIds.Contains(instance.StockLocationId))
                .AsEnumerable();
            // The projection matches the one above, except that Type 1 marks records from the
            // daily-use repository.
            var dailyUseInstances = instances
                .Filter(
                    locationsIds,
                    instance => instance.StockLocationId == null || locationsIds.Contains(instance.StockLocationId),
                    instance => new
                    {
                        Id = instance.Id,
                        Version = instance.Version,
                        IsDeleted = instance.IsDeleted,
                        SerialNumber = instance.SerialNumber,
                        LastService = instance.LastService,
                        InstanceStatus = instance.InstanceStatus,
                        DueDate = instance.DueDate,
                        TargetServiceDate = instance.TargetServiceDate,
                        ToolLifeConsumed = instance.ToolLifeConsumed,
                        ItemId = instance.ItemId,
                        StockLocationId = instance.StockLocationId,
                        CreatedOn = instance.CreatedOn,
                        LotNumber = instance.LotNumber,
                        OrderVersion = instance.LinkedEntityVersion,
                        Type = 1
                    },
                    instance => instance.StockLocationId == null || locationsIds.Contains(instance.StockLocationId))
                .AsEnumerable();
            // Serial number matching runs in memory after AsEnumerable; a null or empty list
            // leaves both sequences unfiltered.
            if (filter?.SerialNumbers?.Count > 0)
            {
                var serialNumbers = new HashSet<string>(filter.SerialNumbers);
                unconfirmed = unconfirmed.Where(x => serialNumbers.Contains(x.SerialNumber));
                dailyUseInstances = dailyUseInstances.Where(x => serialNumbers.Contains(x.SerialNumber));
            }

            var confirmed = unconfirmed.ToArray();

            // Per Id, Current is the record with the highest OrderVersion, and the daily-use
            // record wins ties because Type 1 sorts above 0. EditVersion comes from the daily-use
            // record when one exists, else from the group's first record. Example: a base Version
            // 5 and a daily-use LinkedEntityVersion 5 with Version 2 make the daily-use record
            // Current with EditVersion 2. A base Version of 6 would make the base record Current,
            // with EditVersion still 2. The location join is a left join, so an unmatched instance
            // gets a null Location, while the inner item join drops instances with no matching
            // item.
            return dailyUseInstances.ToArray()
                .Concat(confirmed)
                .GroupBy(item => item.Id)
                .Select(@group => new
                {
                    Current = @group
                        .OrderByDescending(item => item.OrderVersion)
                        .ThenByDescending(item => item.Type)
                        .FirstOrDefault(),
                    EditVersion = (@group.FirstOrDefault(item => item.Type == 1) ?? @group.FirstOrDefault()).Version
                })
                .Where(instance => !instance.Current.IsDeleted)
                .Where(
                    instance =>
                        instance.Current.InstanceStatus != SerializedInstanceStatus.Scrapped &&
                        instance.Current.InstanceStatus != SerializedInstanceStatus.Cancelled)
                .GroupJoin(
                    locations,
                    instance => instance.Current.StockLocationId,
                    location => location.Id,
                    (instance, instanceLocations) => new
                    {
                        instance,
                        instanceLocations
                    })
                .SelectMany(x => x.instanceLocations.DefaultIfEmpty(), (x, location) => new
                {
                    x.instance,
                    location
                }).GroupJoin(
                    items,
                    a => a.instance.Current.ItemId,
                    item => item.Id,
                    (a, matchingItems) => new
                    {
                        a.instance,
                        a.location,
                        matchingItems
                    })
                .SelectMany(a => a.matchingItems, (a, item) => new SerializedItemInstanceView
                {
                    Id = a.instance.Current.Id,
                    Version = a.instance.EditVersion,
                    SerialNumber = a.instance.Current.SerialNumber,
                    LastService = a.instance.Current.LastService,
                    InstanceStatus = a.instance.Current.InstanceStatus,
                    DueDate = a.instance.Current.DueDate,
                    TargetServiceDate = a.instance.Current.TargetServiceDate,
                    ToolLifeConsumed = a.instance.Current.ToolLifeConsumed,
                    ItemId = a.instance.Current.ItemId,
                    StockLocationId = a.instance.Current.StockLocationId,
                    CreatedOn = a.instance.Current.CreatedOn,
                    Location = a.location,
                    Item = item,
                    LotNumber = a.instance.Current.LotNumber
                }).ToArray().AsQueryable();
        }
    }
}
