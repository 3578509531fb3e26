/*
 * Builds one list of serialized item instance views from two stores: the main serialized instance
 * repository and this service's own daily-use repository. Both are projected into one row shape
 * tagged with a source type and optionally narrowed by item and stock location. They are then
 * concatenated in memory and grouped by instance id, giving one row per id. The newest row
 * supplies the field values, and the daily-use row, where present, supplies the version. Deleted,
 * written-off and hidden instances are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class DailyUseSerializedItemInstanceService : StockEntityService<global::Eldatix.TorvaNia.Stock.DailyUse.DailyUseSerializedItemInstance>, IDailyUseSerializedItemInstanceService
    {
        /// <summary>
        /// When all three arguments are null, every instance from both stores takes part.
        /// </summary>
        public IQueryable<SerializedItemInstanceView> GetEntitiesViews(string deviceId, string[] itemIds = null, string[] stockLocationIds = null)
        {
            // A null array means no location filter; duplicate ids collapse in the set.
            HashSet<string> locationIdsFilter = stockLocationIds != null
                ? new HashSet<string>(stockLocationIds)
                : null;
            // Device locations replace the location filter only when a device id is given, no
            // explicit locations were passed and the device repository holds more than one device.
            // With a single device, the filter stays null and all locations are included.
            if (deviceId != null && stockLocationIds == null && _deviceRepository.Get().Count() > 1)
            {
                // The filter becomes the ids of the daily-use stock locations returned for this
                // device.
                locationIdsFilter = new HashSet<string>(_dailyUseStockLocationService.GetEntitiesViews(deviceId).Select(location => location.Id));
            }

            // As with locations, a null array leaves items unfiltered.
            HashSet<string> itemIdsFilter = itemIds != null
                ? new HashSet<string>(itemIds)
                : null;

            // Main-store rows use their own Version as OrderVersion and are tagged Type 0.
            var productiveInstances = _serializedItemInstanceRepository.Get()
                    .Select(instance => new 
                    { 
                        Id = instance.Id, 
                        Version = instance.Version, 
                        IsDeleted = instance.IsDeleted, 
                        SerialNumber = instance.SerialNumber, 
                        InstanceStatus = instance.InstanceStatus,
                        DueDate = instance.DueDate,
                        TargetServiceDate = instance.TargetServiceDate,
                        LastService = instance.LastService,
                        TimeFirstUse = instance.TimeFirstUse,
                        NumberOfTimesUsed = instance.NumberOfTimesUsed,
                        PickedSeconds = instance.PickedSeconds,
                        ToolLifeConsumed = instance.ToolLifeConsumed,
                        ItemId = instance.ItemId, 
                        StockLocationId = instance.StockLocationId,
                        LotNumber = instance.LotNumber,
                        CreatedOn = instance.CreatedOn,
                        OrderVersion = instance.Version,
                        Type = 0
                    });

            // Daily-use rows take OrderVersion from LinkedEntityVersion rather than their own
            // Version and are tagged Type 1, so the grouping below compares both sources on
            // OrderVersion.
            var unusedInstances = Repository.Get()
                .Select(instance => new
                {
                    Id = instance.Id,
                    Version = instance.Version,
                    IsDeleted = instance.IsDeleted,
                    SerialNumber = instance.SerialNumber,
                    InstanceStatus = instance.InstanceStatus,
                    DueDate = instance.DueDate,
                    TargetServiceDate = instance.TargetServiceDate,
                    LastService = instance.LastService,
                    TimeFirstUse = instance.TimeFirstUse,
                    NumberOfTimesUsed = instance.NumberOfTimesUsed,
                    PickedSeconds = instance.PickedSeconds,
                    ToolLifeConsumed = instance.ToolLifeConsumed,
                    ItemId = instance.ItemId,
                    StockLocationId = instance.StockLocationId,
                    LotNumber = instance.LotNumber,
                    CreatedOn = instance.CreatedOn,
                    OrderVersion = instance.LinkedEntityVersion,
                    Type = 1
                });

            // The item filter is applied to both queries before concatenation.
            if (itemIdsFilter != null)
            {
                productiveInstances = productiveInstances?.Where(instance => itemIdsFilter.Contains(instance.ItemId));
                unusedInstances = unusedInstances?.Where(instance => itemIdsFilter.Contains(instance.ItemId));
            }

            // Each source keeps only rows whose StockLocationId is null or in the location set.
            // Both are then concatenated in memory and grouped by Id. Per id, Current is the row
            // with the highest OrderVersion, and ties go to the daily-use row (Type 1).
            // EditVersion is the daily-use row's Version if one exists, else the first row's.
            // Example: a main row with Version 5 and a daily-use row with Version 2 and
            // LinkedEntityVersion 5 tie, so Current is the daily-use row and EditVersion is 2. If
            // the main row were Version 6, Current would be the main row, but EditVersion would
            // still be 2.
            var instances = (locationIdsFilter != null
                    ? unusedInstances.Filter(locationIdsFilter, x => x.StockLocationId == null || locationIdsFilter.Contains(x.StockLocationId), x => x, x => x.StockLocationId == null || locationIdsFilter.Contains(x.StockLocationId)).AsEnumerable()
                    : unusedInstances).AsEnumerable().Concat(locationIdsFilter != null
                    ? productiveInstances.Filter(locationIdsFilter, x => x.StockLocationId == null || locationIdsFilter.Contains(x.StockLocationId), x => x, x => x.StockLocationId == null || locationIdsFilter.Contains(x.StockLocationId)).AsEnumerable()
                    : productiveInstances)
                .GroupBy(instance => instance.Id)
                .Select(group => new
                {
                    Current = group.OrderByDescending(item => item.OrderVersion).ThenByDescending(item => item.Type).FirstOrDefault(),
                    EditVersion = (group.FirstOrDefault(item => item.Type == 1) ?? group.FirstOrDefault()).Version
                })
                .Where(instance => !instance.Current.IsDeleted)
                .Where(instance => instance.Current.InstanceStatus != Eldatix.TorvaNia.Stock.Lookups.SerializedInstanceStatus.WrittenOffOrWashedAway && instance.Current.InstanceStatus != Eldatix.TorvaNia.Stock.Lookups.SerializedInstanceStatus.Hidden)
                .Select(instance => new SerializedItemInstanceView
                {
                    Id = instance.Current.Id,
                    Version = instance.EditVersion,
                    SerialNumber = instance.Current.SerialNumber,
                    InstanceStatus = instance.Current.InstanceStatus,
                    DueDate = instance.Current.DueDate,
                    TargetServiceDate = instance.Current.TargetServiceDate,
                    LastService = instance.Current.LastService,
                    TimeFirstUse = instance.Current.TimeFirstUse,
                    NumberOfTimesUsed = instance.Current.NumberOfTimesUsed,
                    PickedSeconds = instance.Current.PickedSeconds,
                    ToolLifeConsumed = instance.Current.ToolLifeConsumed,
                    ItemId = instance.Current.ItemId,
                    StockLocationId = instance.Current.StockLocationId,
                    CreatedOn = instance.Current.CreatedOn,
                    LotNumber = instance.Current.LotNumber
                });

            // The grouping and filtering are deferred operators on an in-memory sequence, so they
            // run again each time the returned query is enumerated.
            return instances.AsQueryable();
        }
    }
}
