/*
 * Validates devices before they are added, updated or deleted. Add and update go through
 * OnValidateBeforeAddOrUpdate into Validate, an ordered chain of checks that logs and returns on
 * the first critical failure; the base validation runs only after every device rule has passed.
 * Delete checks the parent stock, storage devices, open purchase orders, service lists and
 * transfer lists before deferring to the base. Adding or duplicating a device also enforces
 * per-customer device-count limits fetched from access control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using JetBrains.Annotations;
using Eldatix.TorvaNia.AccessControl.Client;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Purchase.Client;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using AuthenticationType = Eldatix.TorvaNia.Stock.Lookups.AuthenticationType;
using PickingFlow = Eldatix.TorvaNia.Stock.Lookups.PickingFlow;

namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    [UsedImplicitly]
    public class DeviceValidationService : StockEntityValidationService<Device>, IDeviceValidationService
    {
        /// <summary>
        /// 10 * 60 * 1000 = 600,000 ms, which is ten minutes.
        /// </summary>
        public const int MinSynchronizationIntervalInMs = 10 * 60 * 1000;
        /// <summary>
        /// 60 * 1000 = 60,000 ms, which is one minute. An on-premise device whose TimeForLogout is
        /// below this value fails Validate.
        /// </summary>
        public const int MinLogoutIntervalMs = 60 * 1000;

        private readonly IDeviceRepository _deviceRepository;
        private readonly IStockRepository _stockRepository;
        private readonly IStorageDeviceRepository _storageDeviceRepository;
        private readonly IStorageDeviceValidationService _storageDeviceValidationService;
        private readonly IInventoryRepository _inventoryRepository;
        protected readonly IServiceListRepository ServiceListRepository;
        protected readonly ITransferListRepository TransferListRepository;
        protected readonly ICostAllocationSetRepository _caSetRepository;
        private readonly IGeneralSettingsService _generalSettingsService;
        private readonly IAccessControlClient _accessControlClient;
        protected readonly IPurchaseClient _purchaseClient;

        public DeviceValidationService(IDeviceRepository deviceRepository, 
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
                                        StockEventSource log) : base(deviceRepository, log)
        {
            TransferListRepository = transferListRepository;
            ServiceListRepository = serviceListRepository;
            _deviceRepository = deviceRepository;
            _stockRepository = stockRepository;
            _storageDeviceRepository = storageDeviceRepository;
            _storageDeviceValidationService = storageDeviceValidationService;
            _inventoryRepository = inventoryRepository;
            _caSetRepository = costAllocationSetRepository;
            _generalSettingsService = generalSettingService;
            // Both clients are created once from their factories and reused for the lifetime of
            // this service instance.
            _accessControlClient = accessControlClientFactory.Create();
            _purchaseClient = purchaseClientFactory.Create();
        }

        /// <summary>
        /// Any inventory whose Device.Id matches blocks the unlock, and a device with no inventory
        /// gets Ok. The inventory lookup goes through Get() and Any, so it runs on every call.
        /// </summary>
        public EntityValidationResult ValidateBeforeUnlock(string deviceId)
        {
            var inventoryExists = _inventoryRepository.Get().Any(x => x.Device.Id == deviceId);
            return inventoryExists ? Critical(TorvaNia.AdminPortal.Resources.DevicesResources.CannotUnlockDeviceWithActiveInventory) : Ok();
        }

        /// <summary>
        /// Device rules run first. If they return a critical result, it is returned as is.
        /// Otherwise the base result is returned in its place.
        /// </summary>
        protected override EntityValidationResult OnValidateBeforeAddOrUpdate(Device entity, Operation operation)
        {
            var validationResult = Validate(entity, operation);
            if (validationResult.IsCritical)
            {
                return validationResult;
            }
            return base.OnValidateBeforeAddOrUpdate(entity, operation);
        }

        /// <summary>
        /// Checks run in a fixed order, and each failure is logged through StockLog before a
        /// critical result is returned. The order decides which error is reported: for example, a
        /// cloud device with auto-update enabled and no update time gets the cloud error, not the
        /// missing-time error.
        /// </summary>
        protected EntityValidationResult Validate(Device entity, Operation operation)
        {
            // A device whose Name matches but whose Id differs counts as a clash. Excluding the
            // entity's own Id lets an update keep the device's current name.
            var existingDeviceWithSameNameInCustomer = Repository.Get().FirstOrDefault(x => x.Name == entity.Name && x.Id != entity.Id);

            if (existingDeviceWithSameNameInCustomer != null)
            {
                StockLog.NonUniqueNamesAreDisallowed(existingDeviceWithSameNameInCustomer, entity, operation);
                return Critical(AdminPortal.Resources.CommonResources.HasNonUniqueName);
            }

            // The customer id comes from the current thread principal. Below, it is used only in
            // log calls.
            int customerId = Thread.CurrentPrincipal.GetCustomerId();

            if (entity.IsCloud && entity.DeviceSettings?.ShouldAutoUpdate == true)
            {
                StockLog.AutoUpdateCannotBeEnabledForCloudDevices(customerId, operation.ToString(), entity?.Name);
                return Critical(AdminPortal.Resources.CommonResources.AutoUpdateIsInvalidForCloudDevices);
            }

            // When auto-update is enabled, both the hour and the minute must be set.
            if (entity.DeviceSettings?.ShouldAutoUpdate == true &&
                (entity.DeviceSettings?.AutoUpdateAtMinutes == null || entity.DeviceSettings.AutoUpdateAtHours == null))
            {
                StockLog.MissingTimeForAutoUpdate(customerId, operation.ToString(), entity?.Name);
                return Critical(AdminPortal.Resources.DevicesResources.MissingTimeForAutoUpdate);
            }

            // Each part is range-checked only when it is set: minutes 0–59 and hours 0–23. For
            // example, hours 24 fails, while hours null with minutes 30 passes this check. The log
            // records -1 for any part that is unset.
            if (entity.DeviceSettings?.AutoUpdateAtMinutes != null && (entity.DeviceSettings.AutoUpdateAtMinutes < 0 || entity.DeviceSettings.AutoUpdateAtMinutes > 59) 
                || entity.DeviceSettings?.AutoUpdateAtHours != null && ((entity.DeviceSettings.AutoUpdateAtHours < 0 || entity.DeviceSettings.AutoUpdateAtHours > 23)))
            {
                StockLog.InvalidTimeForAutoUpdate(customerId, operation.ToString(), entity?.Name, entity.DeviceSettings?.AutoUpdateAtHours ?? -1, entity.DeviceSettings?.AutoUpdateAtMinutes ?? -1);
                return Critical(AdminPortal.Resources.DevicesResources.InvalidValueForTimeForAutoUpdate);
            }

            // A null or empty CostAllocationSetId skips the existence check.
            if (!string.IsNullOrEmpty(entity.CostAllocationSetId))
            {
                var caSetExists = _caSetRepository.Get().Any(x => x.Id == entity.CostAllocationSetId);
                if (!caSetExists)
                {
                    StockLog.CASetNotExist(operation.ToString(), entity.CostAllocationSetId);
                    return Critical(TorvaNia.AdminPortal.Resources.DevicesResources.CASetNotExist);
                }
            }

            // Every device must point to an existing stock.
            if (_stockRepository.Get(entity.StockId) == null)
            {
                StockLog.CannotFindParentStockForDevice(entity, operation);
                return Critical(TorvaNia.AdminPortal.Resources.DevicesResources.DeviceWithoutParentStockAssigned);
            }

            // A cloud device with null DeviceSettings also fails here, because a null
            // AuthenticationType never equals UserPassword.
            if (entity.IsCloud && entity.DeviceSettings?.AuthenticationType != AuthenticationType.UserPassword)
            {
                StockLog.CloudDevicesSupportOnlyUserNameAndPasswordLoginMethod(entity, operation);
                return Critical(AdminPortal.Resources.DevicesResources.CloudDeviceSupportsOnlyUsernameAndPasswordLoginMethod);
            }

            // An unset EnableItemsLifecycle reads as false through GetValueOrDefault. In that case
            // PickingFlow must be GoodsIssue, so null DeviceSettings fails this check as well.
            if (!_generalSettingsService.GetGeneralSettingGroup().CustomerSettings.EnableItemsLifecycle.GetValueOrDefault())
            {
                if (entity.DeviceSettings?.PickingFlow != PickingFlow.GoodsIssue)
                {
                    StockLog.SettingNotAllowedByCurrentInstallationType("PickingFlow");
                    return Critical(AdminPortal.Resources.DevicesResources.ChangingOfThePickingFlowIsNotSupportedByCurrentInstallationType);
                }
            }

            // Applies only to on-premise devices that have a logout time. For example, 30,000 ms
            // fails and 60,000 ms passes.
            if (entity.DeviceSettings != null && !entity.IsCloud && entity.DeviceSettings.TimeForLogout.HasValue)
            {
                if (entity.DeviceSettings.TimeForLogout.Value < MinLogoutIntervalMs)
                {
                    StockLog.InvalidLogoutInterval(entity, operation);
                    return Critical(AdminPortal.Resources.DevicesResources.TooShortDeviceLogoutPeriod);
                    
                }
            }

            // An on-premise device that has settings needs a non-blank language. An on-premise
            // device without settings skips this check.
            if (entity.IsCloud == false && entity.DeviceSettings != null && string.IsNullOrWhiteSpace(entity.DeviceSettings.Language))
            {
                StockLog.MissingLanguageOnPremise(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), entity?.Name);
                return Critical(TorvaNia.AdminPortal.Resources.DevicesResources.MissingLanguageOnPremise);
            }

            // Add and Duplicated both create a new device, so the count limits apply to both.
            // ShowPriceAs and PickQuantityType are required here even when DeviceSettings is null,
            // because the null-conditional then yields null.
            if (operation == Operation.Add || operation == Operation.Duplicated)
            {
                var entityValidationResult = ValidateMaxDevicesCount(entity);
                if (entityValidationResult.IsCritical)
                {
                    return entityValidationResult;
                }

                if (entity.DeviceSettings?.ShowPriceAs == null)
                {
                    StockLog.ShowPriceAsMustBeSpecified(customerId, operation.ToString(), entity.Name);
                    return Critical(AdminPortal.Resources.DevicesResources.ShowPriceAsMustBeSpecified);
                }

                if (entity.DeviceSettings?.PickQuantityType == null)
                {
                    StockLog.PickQuantityTypeMustBeSpecified(customerId, operation.ToString(), entity.Name);
                    return Critical(AdminPortal.Resources.DevicesResources.PickQuantityTypeMustBeSpecified);
                }
            }
            else if(operation == Operation.Update)
            {
                // On update, the stored device's IsCloud must equal the incoming value, so a
                // device cannot switch between cloud and on-premise.
                if (Repository.Get(entity.Id).IsCloud != entity.IsCloud)
                {
                    StockLog.DeviceTypeCannotBeChanged(entity);
                    return Critical(AdminPortal.Resources.DevicesResources.DeviceTypeCannotBeChanged);
                }

                // Unlike on add, these two required settings are checked on update only when
                // settings are supplied.
                if (entity.DeviceSettings != null && entity.DeviceSettings.ShowPriceAs == null)
                {
                    StockLog.ShowPriceAsMustBeSpecified(customerId, Operation.Update.ToString(), entity.Name);
                    return Critical(AdminPortal.Resources.DevicesResources.ShowPriceAsMustBeSpecified);
                }

                if (entity.DeviceSettings != null && entity.DeviceSettings.PickQuantityType == null)
                {
                    StockLog.PickQuantityTypeMustBeSpecified(customerId, Operation.Update.ToString(), entity.Name);
                    return Critical(AdminPortal.Resources.DevicesResources.PickQuantityTypeMustBeSpecified);
                }
            }

            return Ok();
        }

        /// <summary>
        /// Checks run in order and stop at the first failure. When no device exists for the id, the
        /// parent-stock and storage-device checks are skipped, but the order, service-list and
        /// transfer-list checks still run.
        /// </summary>
        protected override EntityValidationResult OnValidateBeforeDelete(string id)
        {
            var device = _deviceRepository.Get(id);            
            if (device != null && _stockRepository.Get(device.StockId) == null)
            {
                StockLog.CannotFindParentStockForDevice(device, Operation.Delete);
                return Critical(TorvaNia.AdminPortal.Resources.DevicesResources.DeviceWithoutParentStockAssigned);
            }

            // Soft-deleted storage devices are loaded too, but they are ignored in the check
            // below.
            var storageDevices = _storageDeviceRepository.Get().Where(x => x.DeviceId == id).ToArray();

            // A storage device blocks the delete only when it is not marked deleted and its own
            // delete validation is critical. The log receives an empty array of children.
            if (device != null && storageDevices != null && storageDevices.Any(storageDevice => !storageDevice.IsDeleted && _storageDeviceValidationService.ValidateBeforeDelete(storageDevice.Id).IsCritical))
            {
                StockLog.CannotDeleteEntityWithAssignedChildren(device, Enumerable.Empty<IEntity>().ToArray());
                return Critical(AdminPortal.Resources.CommonResources.HasAssignedEntities);
            }            

            // Waits synchronously on the purchase client. Any open order id for this device blocks
            // the delete.
            var orderIds = _purchaseClient.GetOpenedOrderIdsFromDeviceAsync(id).Result.ToList();
            if (orderIds.Any())
            {
                StockLog.CannotDeleteDeviceWithOrderOpened(device, orderIds);
                return Critical(TorvaNia.AdminPortal.Resources.DevicesResources.CannotDeleteDeviceOrderOpened);
            }          


            // Only ids are selected, so they can be passed to the log.
            var serviceLists = ServiceListRepository.Get().Where(s => s.DeviceId == id).Select(s => s.Id).ToList();
            if (serviceLists.Any())
            {
                StockLog.CannotDeleteDeviceWithExistingServiceList(device, serviceLists);
                return Critical(TorvaNia.AdminPortal.Resources.DevicesResources.CannotDeleteDeviceWithExistingServiceList);
            }

            // Transfer lists are checked the same way as service lists, also matching on DeviceId.
            var transferLists = TransferListRepository.Get().Where(s => s.DeviceId == id).Select(s => s.Id).ToList();
            if (transferLists.Any())
            {
                StockLog.CannotDeleteDeviceWithExistingTranferList(device, transferLists);
                return Critical(TorvaNia.AdminPortal.Resources.DevicesResources.CannotDeleteDeviceWithExistingTransferList);
            }
              

            // The base delete rules run only after every device-specific check has passed.
            return base.OnValidateBeforeDelete(id);
        }

        /// <summary>
        /// Limits are per customer, and a null limit means no limit. When all three are null, the
        /// repository is not queried. The device being added is not yet counted, so reaching the
        /// limit rejects it: with MaxCountOfCloudDevices 3 and three cloud devices, a new cloud
        /// device fails. A new on-premise device is checked only against the all-devices and
        /// on-premise limits.
        /// </summary>
        private EntityValidationResult ValidateMaxDevicesCount(Device entity)
        {
            var customerLimits = _accessControlClient.GetCustomerMaxDeviceInfo (Thread.CurrentPrincipal.GetCustomerId()).Result;

            if (customerLimits.MaxCountOfAllDevices == null &&
                customerLimits.MaxCountOfDevices == null &&
                customerLimits.MaxCountOfCloudDevices == null)
            {
                return Ok();
            }

            // Only Id and IsCloud are projected, and they are loaded once to serve all three
            // counts.
            var devicesWithIsCloudMarkerForCurrentCustomer = Repository.Get().Select(x => new {x.Id, x.IsCloud}).ToArray();

            // The all-devices limit applies whatever type the new device is.
            if (customerLimits.MaxCountOfAllDevices != null && devicesWithIsCloudMarkerForCurrentCustomer.Count() >= customerLimits.MaxCountOfAllDevices)
            {
                StockLog.MaxCountOfDevicesLimitReached(Operation.Add.ToString(), "any");
                return Critical(AdminPortal.Resources.DevicesResources.MaxCountOfAllDevicesLimitReached);
            }

            // Counts only existing on-premise devices, and only when the new device is itself
            // on-premise.
            if (customerLimits.MaxCountOfDevices != null && !entity.IsCloud && devicesWithIsCloudMarkerForCurrentCustomer.Where(x => !x.IsCloud).Count() >= customerLimits.MaxCountOfDevices)
            {
                StockLog.MaxCountOfDevicesLimitReached(Operation.Add.ToString(), "on premise");
                return Critical(AdminPortal.Resources.DevicesResources.MaxCountOfDevicesLimitReached);
            }

            if (customerLimits.MaxCountOfCloudDevices != null && entity.IsCloud && devicesWithIsCloudMarkerForCurrentCustomer.Where(x => x.IsCloud).Count() >= customerLimits.MaxCountOfCloudDevices)
            {
                StockLog.MaxCountOfDevicesLimitReached(Operation.Add.ToString(), "cloud");
                return Critical(AdminPortal.Resources.DevicesResources.MaxCountOfCloudDevicesLimitReached);
            }

            return Ok();
        }

        /// <summary>
        /// Only confirms that the referenced device exists and returns Ok. Unlike
        /// DeviceInformationValidationService, it applies no further entity rules.
        /// </summary>
        public EntityValidationResult ValidateDeviceInformation(DeviceInformation deviceInformation)
        {
            if (string.IsNullOrEmpty(deviceInformation?.DeviceId) || _deviceRepository.Get(deviceInformation.DeviceId) == null)
            {
                return Critical(AdminPortal.Resources.CommonResources.NotFound);
            }

            return Ok();
        }
    }
}
