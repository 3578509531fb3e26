/*
 * Checks a rotator storage location against the storage modules that the given device can see
 * before it is added or updated. The checks run in a fixed order, and the first one that fails
 * stops validation: when a check logs, it does so through the event source before returning a
 * Critical result with a reason key. Deletes are never rejected.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Operation = Eldatix.TorvaNia.Domain.Model.EventSource.Operation;


namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Validation
{
    public class RotatorStorageLocationValidationService : EntityValidationServiceBase,
        IRotatorStorageLocationValidationService
    {
        private readonly IDailyUseStorageModuleService _storageModuleService;

        private readonly DailyUseEventSource _log;

        public RotatorStorageLocationValidationService(IDailyUseStockLocationRepository repository, IDailyUseStorageModuleService storageModuleService, DailyUseEventSource log)
        {
            _storageModuleService = storageModuleService;
            _log = log;
        }

        public EntityValidationResult OnValidateBeforeAddOrUpdate(RotatorStorageLocationView entity, Operation operation, string deviceId)
        {
            if (string.IsNullOrWhiteSpace(entity.StorageModuleId))
            {
                return Critical("MissingEntityId");
            }

            // Modules are looked up only within the device's own module list, so a module that
            // exists only on another device is treated as missing.
            var module = _storageModuleService.GetEntitiesViews(deviceId)
                .Where(m => m.Id == entity.StorageModuleId).FirstOrDefault();

            if (module == null)
            {
                _log.StorageModuleDoesNotExist(operation, entity.StorageModuleId);
                return Critical("StorageModuleDoesNotExist");
            }

            // On a module whose Address is "103", indexes below 4 are rejected: index 3 fails and
            // index 4 passes.
            if (module.Address == "103" && entity.Index < 4)
            {
                _log.InvalidTX750Locations(operation, entity.StorageModuleId, entity.Index);
                return Critical("InvalidTX750Locations");
            }

            // A through location needs its module to name a connected module.
            if (entity.IsThrough && string.IsNullOrWhiteSpace(module.ConnectedModuleId))
            {
                _log.CannotHaveThroughLocation(operation, entity.Id, entity.StorageModuleId);
                return Critical("StockLocationCannotBeThrough");
            }

            if (entity.IsThrough)
            {
                // The connected module must also be in the same device's module list, so the
                // module views are queried a second time.
                if (!_storageModuleService.GetEntitiesViews(deviceId).Any(x => x.Id == module.ConnectedModuleId))
                {
                    _log.StorageModuleDoesNotExist(operation, module.ConnectedModuleId);
                    return Critical("StorageModuleDoesNotExist");
                }
            }

            return Ok();
        }

        public EntityValidationResult OnValidateBeforeDelete(string id)
        {
            return Ok();
        }
    }
}
