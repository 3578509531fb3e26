/*
 * Checks import/export devices before they are added or updated: a local Validate pass rejects a
 * device whose cost allocation set, contact person or device administrator cannot be resolved, and
 * only when that pass succeeds are the inherited device rules run. Users are resolved through the
 * injected user id store, which is filled when the service is constructed. Cost allocation sets
 * are looked up through the repository inherited from the base class.
 */
using System;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.AccessControl.Client;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using EntityValidationServiceBase = Eldatix.TorvaNia.Domain.Services.Validation.EntityValidationServiceBase;
using Eldatix.TorvaNia.Purchase.Client;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Settings.Contracts.ImportExport;
using Eldatix.TorvaNia.Stock.Administration;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Services.Validation;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public class ImportExportDeviceValidationService : DeviceValidationService, IImportExportDeviceValidationService
    {
        /// <summary>
        /// Maps user identifiers to user names; Validate treats a blank name as a user that does
        /// not exist.
        /// </summary>
        private readonly IAccessControlUserIdStore _userIdStore;

        public ImportExportDeviceValidationService(IDeviceRepository deviceRepository, 
                                                   IStockRepository stockRepository, 
                                                   IStorageDeviceRepository storageDeviceRepository,
                                                   IStorageDeviceValidationService storageDeviceValidationService, 
                                                   ICostAllocationSetRepository costAllocationSetRepository,
                                                   IInventoryRepository inventoryRepository,
                                                   IServiceListRepository serviceListRepository,
                                                   ITransferListRepository transferListRepository,
                                                   IGeneralSettingsService generalSettingService,
                                                   IAccessControlClientFactory accessControlClientFactory,
                                                   IPurchaseClientFactory purchaseClientFactory,
                                                   IAccessControlUserIdStore userIdStore,
                                                   StockEventSource log)
                : base(deviceRepository, stockRepository, storageDeviceRepository, storageDeviceValidationService, costAllocationSetRepository, inventoryRepository, serviceListRepository, transferListRepository, generalSettingService, accessControlClientFactory, purchaseClientFactory, log)
        {
            _userIdStore = userIdStore;
            // Runs once per instance, before any GetUserName lookup that Validate makes.
            _userIdStore.FillIfRequired();
        }

        public EntityValidationResult ValidateBeforeAdd(ImportExportDevice entity)
        {
            // Validate only ever returns Ok or Critical, so a critical result skips the inherited
            // checks and any other result falls through to them.
            var entityValidationResult = Validate(entity, Operation.Add);
            if (entityValidationResult.IsCritical)
            {
                return entityValidationResult;
            }
            return base.ValidateBeforeAdd(entity);
        }

        public EntityValidationResult ValidateBeforeUpdate(string id, ImportExportDevice entity)
        {
            // Same two-stage order as for add: a critical local result is returned without calling
            // the base update validation for that id.
            var entityValidationResult = Validate(entity,Operation.Update);
            if (entityValidationResult.IsCritical)
            {
                return entityValidationResult;
            }

            return base.ValidateBeforeUpdate(id,entity);
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure wins: a device with both a missing
        /// cost allocation set and an unknown contact person reports only CASetNotExist.
        /// </summary>
        private EntityValidationResult Validate(ImportExportDevice entity, Operation operation)
        {
            // Null or empty ids skip this check, as does any casing or padding of "Stock default",
            // e.g. " STOCK DEFAULT " trims and lowercases to a match.
            if (!string.IsNullOrEmpty(entity.CostAllocationSetExternalId) && entity.CostAllocationSetExternalId.Trim().ToLower() != "Stock default".ToLower())
            {
                // The lookup uses the untrimmed id with exact, case-sensitive equality, so "CA1 "
                // only passes if a set's ExternalId is exactly "CA1 ".
                if (!_caSetRepository.Get().Any(x => x.ExternalId == entity.CostAllocationSetExternalId))
                {
                    StockLog.CASetNotExist(operation.ToString(), entity.CostAllocationSetExternalId);
                    return EntityValidationServiceBase.Critical("CASetNotExist");
                }
            }

            // An empty ContactPerson is allowed; a non-empty one must map to a non-blank user
            // name.
            if (!string.IsNullOrEmpty(entity.ContactPerson) && string.IsNullOrWhiteSpace(_userIdStore.GetUserName(entity.ContactPerson)))
            {
                // The log records the current principal's customer id and the device Id, not the
                // unknown user value itself.
                StockLog.UserNotFound(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), entity.Id, "Contact Person");
                return EntityValidationServiceBase.Critical("NonExistentContactPerson");
            }

            if (!string.IsNullOrEmpty(entity.DeviceAdministrator) && string.IsNullOrWhiteSpace(_userIdStore.GetUserName(entity.DeviceAdministrator)))
            {
                StockLog.UserNotFound(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), entity.Id, "Device Administrator");
                return EntityValidationServiceBase.Critical("NonExistentDeviceAdministrator");
            }

            return EntityValidationServiceBase.Ok();
        }
    }
}
