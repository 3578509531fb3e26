/*
 * Counts serialized item instances per item and stock location by merging base stock records with
 * daily-use records that share an instance ID. Both sources are read without change tracking,
 * optionally narrowed to a set of item IDs, and loaded into memory, where each instance keeps only
 * its newest record. Deleted, closed and discarded instances are then dropped, an optional lock
 * filter is applied, and the rest are grouped into counts with their serial numbers.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class DailyUseSerializedItemInstanceService : StockEntityService<DailyUseSerializedItemInstance>, IDailyUseSerializedItemInstanceService
    {
        /// <summary>
        /// Returns one SerializedItemCount per item and location pair. A null itemIds counts all
        /// items, and a null lockedForService applies no lock filter. The result wraps in-memory
        /// arrays, so any further operators on it run in memory rather than in the database.
        /// </summary>
        IQueryable<SerializedItemCount> GetSerializedInstancesCounts(string deviceId, string[] itemIds, bool? lockedForService)
        {

            {
                IQueryable<SerializedItemInstance> query = _serializedItemInstanceRepository.Get().AsNoTracking();

                if (itemIds != null)
                {
                    query = query.Where(instance => itemIds.Contains(instance.ItemId));
                }

                // Base records are tagged Type 0 and ranked by their own Version. ToArray runs
                // this query now, so the merge below happens in memory.
                var serializedInstances = query
                    .Select(
                        instance =>
                            new
                            {
                                instance.Id,
                                instance.ItemId,
                                instance.StockLocationId,
                                instance.SerialNumber,
                                instance.InstanceStatus,
                                instance.IsDeleted,
                                OrderVersion = instance.Version,
                                Type = 0
                            }).ToArray();

                IQueryable<DailyUseSerializedItemInstance> serializedInstancesQuery = Repository.Get().AsNoTracking();

                if (itemIds != null)
                {
                    serializedInstancesQuery = serializedInstancesQuery.Where(instance => itemIds.Contains(instance.ItemId));
                }

                // Daily-use records are tagged Type 1 and ranked by LinkedEntityVersion. For each
                // Id the highest version wins, and a tie goes to the daily-use record. For
                // example, base Version 3 against daily-use 3 keeps the daily-use record, while
                // base 4 against daily-use 3 keeps the base one. The deleted and status checks run
                // after this pick, so a newer deleted record hides an older live one.
                var entries = serializedInstancesQuery.Select(
                    instance =>
                        new
                        {
                            instance.Id,
                            instance.ItemId,
                            instance.StockLocationId,
                            instance.SerialNumber,
                            instance.InstanceStatus,
                            instance.IsDeleted,
                            OrderVersion = instance.LinkedEntityVersion,
                            Type = 1
                        }).ToArray()
                    .Concat(serializedInstances)
                    .GroupBy(instance => instance.Id)
                    .Select(
                        @group =>
                            @group.OrderByDescending(item => item.OrderVersion)
                                .ThenByDescending(item => item.Type).FirstOrDefault())
                    .Where(instance => instance.IsDeleted == false && instance.InstanceStatus != SerializedInstanceStatus.UsedClosed && instance.InstanceStatus !=
                                       SerializedInstanceStatus.Discarded)
                    .ToArray();

                // When true, only LockedForService instances are kept. When false, both
                // LockedForService and LockedForAdjustment instances are removed.
                if (lockedForService.HasValue)
                {
                    entries = entries.Where(instance =>
                    {
                        return lockedForService.Value
                            ? instance.InstanceStatus == SerializedInstanceStatus.LockedForService
                            : instance.InstanceStatus != SerializedInstanceStatus.LockedForAdjustment &&
                              instance.InstanceStatus != SerializedInstanceStatus.LockedForService;
                    }).ToArray();
                }

                // Instances without a stock location are not counted. LockedCount and
                // LockedSerialNumbers come from the same group, so LockedCount never exceeds
                // Count, and with lockedForService true they match Count and SerialNumbers.
                return entries.Where(instance => instance.StockLocationId != null)
                    .GroupBy(instance => new { instance.ItemId, instance.StockLocationId })
                    .Select(instance => new SerializedItemCount
                    {
                        ItemId = instance.Key.ItemId,
                        LocationId = instance.Key.StockLocationId,
                        Count = instance.Count(),
                        LockedCount = instance.Count(x => x.InstanceStatus == SerializedInstanceStatus.LockedForService),
                        SerialNumbers = instance.Select(x => x.SerialNumber).ToArray(),
                        LockedSerialNumbers =
                            instance.Where(x => x.InstanceStatus == SerializedInstanceStatus.LockedForService)
                                .Select(x => x.SerialNumber).ToArray()
                    }).AsQueryable();
            }

        }
        /// <summary>
        /// Delegates to the three-argument overload, passing null for both remaining arguments.
        /// </summary>
        public IQueryable<SerializedItemInstanceView> GetEntitiesViews(string deviceId)
        {
            return GetEntitiesViews(deviceId, null, null);
        }
    }
}
