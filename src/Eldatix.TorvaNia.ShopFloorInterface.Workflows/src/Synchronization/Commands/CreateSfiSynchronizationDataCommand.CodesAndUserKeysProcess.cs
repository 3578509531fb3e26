/*
 * Fills the synchronization context with data transfer storages for one device's daily-use code
 * entities, user keys and work-order cache. Process first loads small projections of storage
 * modules, stock locations, code entities and user keys. It then filters the code entities and
 * user keys that fall in `_timeRange` against those projections in memory. The results go into
 * `_context`.
 */
using System;
using System.Linq;
using Eldatix.TorvaNia.AccessControl;
using Eldatix.TorvaNia.AccessControl.DailyUse;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Orchestration;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Synchronization.DailyUse.Data;
using Eldatix.TorvaNia.Synchronization.Infrastructure;
using Eldatix.TorvaNia.Workflows.Activities;
using Eldatix.TorvaNia.Workflows.Commands;
using Eldatix.TorvaNia.Workflows.Contracts;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal partial class CreateSfiSynchronizationDataCommand : RetrySuccessorHandlerCommand
    {
        protected override void Process()
        {
            // Version is cast to int? so the `readOnly?.Version` comparisons below can take the
            // null produced when a left join finds no match.
            var allStorageModules = _dbContext.Set<StorageModule>()
                .Select(storageModule => new
                {
                    Id = storageModule.Id,
                    Version = (int?)storageModule.Version,
                    DeviceId = storageModule.DeviceId,
                })
                .ToArray();

            var allLocationsArray = _dbContext.Set<StockLocation>()
                .Select(stockLocation => new
                {
                    Id = stockLocation.Id,
                    DeviceId = stockLocation.DeviceId,
                })
                .ToArray();

            // These full-table projections are lookups by Id only. The time-range sets below are
            // joined against them after materialization, so every join and string comparison in
            // Process runs in memory.
            var codeEntities =
                _dbContext.Set<DailyUseCodeEntity>()
                    .Select(entity => new
                    {
                        Id = entity.Id,
                        Version = (int?)entity.Version,
                    })
                    .ToArray();

            // ExternalService keys are left out here just as they are in the time-range query at
            // 79, so both sides of that join cover the same key types.
            var userKeyEntities =
                _dbContextAccessControl.Set<DailyUseUserKey>()
                    .Where(key => key.Type != DailyUseUserKeyType.ExternalService)
                    .Select(dailyUseUserKey => new
                    {
                        Id = dailyUseUserKey.Id,
                        Version = (int?)dailyUseUserKey.Version,
                    })
                    .ToArray();

            // An entity whose EntityType is "StockLocation" or "StorageModule" is kept only if its
            // location or module has this DeviceId, compared ignoring case; "DEV1" matches a
            // `_deviceId` of "dev1". Entities of any other EntityType skip the device check. A
            // survivor is kept if no Id match exists and it is not deleted, or if the match's
            // Version equals its LinkedEntityVersion.
            _context.CodeEntityStorage =
                (from dailyUseCodeEntity in _dbContext.Set<DailyUseCodeEntity>().FromTimeRange(_timeRange).ToArray()
                 join location in allLocationsArray.ToArray()
                     on new { dailyUseCodeEntity.Id, dailyUseCodeEntity.EntityType }
                     equals new { location.Id, EntityType = "StockLocation" } into locations
                 join storageModule in allStorageModules.ToArray()
                     on new { dailyUseCodeEntity.Id, dailyUseCodeEntity.EntityType }
                     equals new { storageModule.Id, EntityType = "StorageModule" } into storageModules
                 from location in locations.DefaultIfEmpty()
                 from storageModule in storageModules.DefaultIfEmpty()
                 where string.Equals(location?.DeviceId, _deviceId, StringComparison.OrdinalIgnoreCase)
                       || string.Equals(storageModule?.DeviceId, _deviceId, StringComparison.OrdinalIgnoreCase)
                       || dailyUseCodeEntity.EntityType != "StockLocation" && dailyUseCodeEntity.EntityType != "StorageModule"
                 join readOnlyCodeEntity in codeEntities.ToArray()
                     on dailyUseCodeEntity.Id equals readOnlyCodeEntity.Id into joined
                 from readOnlyCodeEntity in joined.DefaultIfEmpty()
                 where readOnlyCodeEntity == null && !dailyUseCodeEntity.IsDeleted
                       || readOnlyCodeEntity?.Version == dailyUseCodeEntity.LinkedEntityVersion
                 select dailyUseCodeEntity)
                    .CreateDataTransferStorage();

            // User keys follow the same version rule as code entities but have no device filter.
            _context.UserKeyStorage =
                (from dailyUseUserKey in _dbContextAccessControl.Set<DailyUseUserKey>()
                     .Where(x => x.Type != DailyUseUserKeyType.ExternalService)
                     .FromTimeRange(_timeRange)
                     .ToArray()
                 join readOnlyUK in userKeyEntities.ToArray()
                     on dailyUseUserKey.Id equals readOnlyUK.Id into joined
                 from readOnlyUK in joined.DefaultIfEmpty()
                 where readOnlyUK == null && !dailyUseUserKey.IsDeleted
                       || readOnlyUK?.Version == dailyUseUserKey.LinkedEntityVersion
                 select dailyUseUserKey)
                    .CreateDataTransferStorage();
            // The work-order cache is built for the same `_deviceId` used to filter the code
            // entities.
            _context.WorkorderCacheStorage = CreateSfcWoCacheStorage(_deviceId);
        }
    }
}
