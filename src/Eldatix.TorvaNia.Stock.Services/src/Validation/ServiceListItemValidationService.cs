/*
 * Validates service-list items before add, update and delete. Each rejection is logged through
 * StockLog and returned as a critical result with a message key. Add and update both start with
 * the shared quantity checks in Validate. Those compare the total, picked, received, scrapped and
 * restocked quantities, and check the unpicked remainder against the item quantity on the service
 * list's device. Operation-specific checks run only when the shared checks pass, followed by the
 * base validation. Single and batch deletes both go through ValidateDeleteMany, which passes each
 * item's non-deleted histories to the history validation service.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Domain.Services.Validation;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    public class ServiceListItemValidationService : StockEntityValidationService<ServiceListItem>,
                                                    IServiceListItemValidationService
    {
        private readonly IServiceListItemHistoryValidationService _serviceListItemItemHistoryValidationService;
        private readonly IServiceListRepository _serviceListRepository;
        private readonly IItemQuantityService _itemQuantityService;
        private readonly IGeneralSettingsService _generalSettingsService;

        public ServiceListItemValidationService(
            IServiceListItemRepository repository,
            IServiceListItemHistoryValidationService serviceListItemItemHistoryValidationService,
            IServiceListRepository serviceListRepository,
            IGeneralSettingsService generalSettings,
            IItemQuantityService itemQuantityService,
            StockEventSource log) : base(repository, log)
        {
            _itemQuantityService = itemQuantityService;
            _serviceListRepository = serviceListRepository;
            _serviceListItemItemHistoryValidationService = serviceListItemItemHistoryValidationService;
            _generalSettingsService = generalSettings;
        }

        protected override EntityValidationResult OnValidateBeforeAdd(ServiceListItem entity)
        {
            // The shared quantity checks run first, and a critical result returns at once, so the
            // duplicate lookups and later checks do not run.
            var result = Validate(entity, Operation.Add);

            if (result.IsCritical)
            {
                return result;
            }

            if (entity.ItemId != null && entity.SerialNumber != null)
            {
                // A serialized instance counts as already listed when any stored row with the same
                // item and serial still has quantity outstanding, and this lookup does not filter
                // by service list. A null received quantity counts as 0: total 5 with received 3
                // leaves 2 and blocks the add, while total 5 with received 5 leaves 0 and allows
                // it.
                var isScItemInstanceAlreadyInServiceList =
                    Repository.Get()
                              .Any(i => i.ItemId == entity.ItemId && i.SerialNumber == entity.SerialNumber && (i.TotalQuantity - (i.ReceivedQuantity ?? 0) > 0));

                if (isScItemInstanceAlreadyInServiceList)
                {
                    StockLog.SerializedItemInstanceAlreadyExistInServiceList(entity, Operation.Add);
                    return Critical("SerializedItemInstanceAlreadyExistInServiceList");
                }
            }

            // Non-serialized items, with a null or empty serial, may appear only once per service
            // list: any stored row with the same item and list blocks the add, whatever its
            // quantities.
            if (entity.ItemId != null && string.IsNullOrEmpty(entity.SerialNumber))
            {
                var item = Repository.Get().FirstOrDefault(x => x.ItemId == entity.ItemId && x.ServiceListId == entity.ServiceListId) as ServiceListItem;
                if (item != null)
                {
                    StockLog.ItemIsAlreadyInTheList(entity.ItemId, entity.ServiceListId);
                    return Critical("SelectedItemIsAlreadyPresentInTheServiceList");
                }
            }
            if (entity.ScrappedQuantity.HasValue && (entity.ScrappedQuantity > (entity.PickedQuantity - entity.ReceivedQuantity) || entity.ScrappedQuantity > 0))
            {
                StockLog.ScrappedQuantityHigherThanPickedQuantity(Thread.CurrentPrincipal.GetCustomerId(), entity?.ToString());
                return Critical("ScrappedQuantityHigherThanPickedQuantity");
            }
            return base.OnValidateBeforeAdd(entity);
        }

        protected override EntityValidationResult OnValidateBeforeUpdate(string id, ServiceListItem entity)
        {
            // As on add, a critical result from the shared quantity checks ends validation before
            // the stored row is loaded.
            var result = Validate(entity, Operation.Update);

            if (result.IsCritical)
            {
                return result;
            }
            var existingServiceListItem = Repository.Get(id);
            // A change in received quantity is a goods receive. It is accepted only when the
            // general settings allow custom orders, and a missing setting counts as false.
            if (existingServiceListItem.ReceivedQuantity != entity.ReceivedQuantity)
            {
                // Allow goods receive for custom orders installations only.
                var generalSettings = _generalSettingsService.GetGeneralSettingGroup();
                if (generalSettings.CustomerSettings.AllowCustomOrders.GetValueOrDefault() == false)
                {
                    StockLog.GoodsReceiveIsNotAllowedByCurrentInstallationType(entity?.ToString(), existingServiceListItem.ServiceList?.ToString());
                    return Critical("GoodsReceiveIsNotAllowedByCurrentInstallationType");
                }
            }

            // Restocked quantity must come out of the received quantity, with nulls counted as 0:
            // received 2 with restocked 3 fails.
            if ((entity.ReceivedQuantity ?? 0) < (entity.RestockedQuantity ?? 0))
            {
                StockLog.ReceivedQuantityLessThanRestockedQuantity(Thread.CurrentPrincipal.GetCustomerId(), entity?.ToString());
                return Critical("ReceivedQuantityLessThanRestockedQuantity");
            }
            // Scrapped quantity may not exceed what is picked but not yet received: picked 10 with
            // received 4 leaves 6, so scrapped 7 fails and 6 passes.
            if ((entity.ScrappedQuantity ?? 0) > ((entity.PickedQuantity ?? 0) - (entity.ReceivedQuantity ?? 0)))
            {
                StockLog.ScrappedQuantityHigherThanPickedQuantity(Thread.CurrentPrincipal.GetCustomerId(), entity?.ToString());
                return Critical("ScrappedQuantityHigherThanPickedQuantity");
            }
            return base.OnValidateBeforeUpdate(id, entity);
        }

        public EntityValidationResult ValidateBeforeMassUpdate(InternalListItemMassUpdate[] massUpdates)
        {
            return Ok();
        }

        protected override EntityValidationResult OnValidateBeforeDelete(string id)
        {
            var serviceListItem = Repository.Get(id);
            // Reuses the batch delete check on a one-element array, and Single takes its only
            // entry.
            var validationResult = ValidateDeleteMany(new[] { serviceListItem }).Single().Value;
            if (validationResult.IsCritical)
            {
                return validationResult;
            }
            return base.OnValidateBeforeDelete(id);
        }

        protected override IDictionary<ServiceListItem, EntityValidationResult> OnValidateBeforeDeleteMany(IReadOnlyCollection<ServiceListItem> entities)
        {
            // The per-item results are passed to AggregateCritical together with the base batch
            // validation of the same collection.
            return ValidateDeleteMany(entities).AggregateCritical(x => base.OnValidateBeforeDeleteMany(x));
        }

        private IDictionary<ServiceListItem, EntityValidationResult> ValidateDeleteMany(IReadOnlyCollection<ServiceListItem> entities)
        {
            // Null or empty input yields an empty dictionary rather than an exception.
            if (entities == null || !entities.Any())
            {
                return new Dictionary<ServiceListItem, EntityValidationResult>();
            }

            // Keys are the entities themselves, so passing the same instance twice makes
            // ToDictionary throw.
            return entities.ToDictionary(x => x,
                                         entity =>
                                         {
                                             // An item without a history collection is deletable.
                                             // Otherwise only its non-deleted histories are
                                             // checked, and any critical result among them blocks
                                             // deleting the item.
                                             if (entity?.ServiceListItemHistories != null)
                                             {
                                                 var serviceListHistoryItemValidationResult = _serviceListItemItemHistoryValidationService.ValidateBeforeDeleteMany(
                                                     entity.ServiceListItemHistories.Where(x => !x.IsDeleted).ToList());

                                                 if (serviceListHistoryItemValidationResult?.Any(x => x.Value.IsCritical) == true)
                                                 {
                                                     StockLog.CannotDeleteEntityWithAssignedChildren(entity, Enumerable.Empty<IEntity>().ToArray());
                                                     return Critical("HasAssignedEntities");
                                                 }
                                             }
                                             return Ok();
                                         });
        }

        private EntityValidationResult Validate(ServiceListItem entity, Operation operation)
        {
            // The checks run in a fixed order and the first failure is returned, so an entity
            // breaking several rules reports only the earliest. Total quantity is capped at
            // 999999, inclusive.
            if (entity.TotalQuantity > 999999)
            {
                StockLog.QuantityMustBeLessOrEqualToMaxValue(operation.ToString(), entity.TotalQuantity, 999999);
                return Critical("QuantityMustBeLessOrEqualToMaxValue");
            }
            // Null picked, received, scrapped and restocked quantities count as 0 here. Together
            // these checks require total ≥ picked ≥ received, picked ≥ restocked, and total ≥
            // scrapped + restocked; for example, total 10 with scrapped 4 and restocked 7 fails
            // the sum check.
            if (entity.TotalQuantity < (entity.PickedQuantity ?? 0))
            {
                StockLog.TotalQuantityMustBeGreaterOrEqualToPickedQuantity(operation.ToString(), entity?.ToString(), entity.TotalQuantity, entity.PickedQuantity ?? 0);
                return Critical("TotalQuantityCannotBeLessThanPickedQuantity");
            }
            if (entity.TotalQuantity < (entity.ReceivedQuantity ?? 0))
            {
                StockLog.TotalQuantityMustBeGreaterOrEqualToReceivedQuantity(operation.ToString(), entity?.ToString(), entity.TotalQuantity, entity.ReceivedQuantity ?? 0);
                return Critical("TotalQuantityCannotBeLessThanReceivedQuantity");
            }
            if (entity.TotalQuantity < (entity.ScrappedQuantity ?? 0) + (entity.RestockedQuantity ?? 0))
            {
                StockLog.QuantityMustBeGreaterThanScrappedPlusRestockQuantity(operation.ToString(), entity.ToString(), entity.TotalQuantity.ToString(), entity.ScrappedQuantity?.ToString(), entity.RestockedQuantity?.ToString());
                return Critical("ServiceQuantityLessThanScrappedPlusRestockQuantity");
            }
            if ((entity.PickedQuantity ?? 0) < (entity.RestockedQuantity ?? 0))
            {
                StockLog.PickedQuantityMustBeGreaterOrEqualToRestockedQuantity(operation.ToString(), entity?.ToString(), entity.PickedQuantity ?? 0, entity.RestockedQuantity ?? 0);
                return Critical("PickedQuantityCannotBeLessThanRestockedQuantity");
            }
            if ((entity.PickedQuantity ?? 0) < (entity.ReceivedQuantity ?? 0))
            {
                StockLog.PickedQuantityMustBeGreaterOrEqualToReceivedQuantity(operation.ToString(), entity?.ToString(), entity.PickedQuantity ?? 0, entity.ReceivedQuantity ?? 0);
                return Critical("PickedQuantityCannotBeLessThanReceivedQuantity");
            }
            // The quantity still to be taken is total minus picked: total 8 with picked 3 gives 5.
            // That value must not exceed the quantity the item-quantity service reports for this
            // item, serial and the list's device.
            var validateConsumedSoFar = entity.TotalQuantity - (entity.PickedQuantity ?? 0);
            // The list is found by ServiceListId; when none matches, a null device id is passed to
            // the quantity lookup.
            var serviceList = _serviceListRepository.Get().FirstOrDefault(o => o.Id == entity.ServiceListId);

            if (validateConsumedSoFar > _itemQuantityService.GetItemQuantityOnDeviceForService(entity.ItemId, serviceList?.DeviceId, entity.SerialNumber))
            {
                StockLog.TotalQuantityMustBeLessOrEqualThanMaximalIQuantityForService(entity.ToString(), entity.TotalQuantity.ToString());
                return Critical("TotalQuantityMustBeLessOrEqualThanMaximalIQuantityForService");
            }
            return Ok();
        }
    }
}
