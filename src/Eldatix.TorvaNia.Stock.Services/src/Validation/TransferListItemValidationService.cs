/*
 * Validates transfer-list items and refuses reads, adds and updates that go through Validate, and
 * deletes whenever the EnableTransfers customer setting is off or unset; GetValueOrDefault treats
 * null as off. Validate checks the quantity ordering, the requested amount, serialized items,
 * duplicates within the same list and the item status, then defers to the base rules. Updates also
 * go through ValidateOnUpdate, which forbids reducing the picked or restocked quantities compared
 * with the stored item. The sync path runs Validate with isSync set, which skips the
 * requested-quantity and duplicate checks. Bulk deletes build a result for each entity and combine
 * them with the base bulk result.
 */
namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    using System.Collections.Generic;
    using System.Linq;
    using Eldatix.TorvaNia.Domain.Model.EventSource;
    using Eldatix.TorvaNia.Domain.Model.Validation;
    using Eldatix.TorvaNia.Domain.Services.Extensions;
    using Eldatix.TorvaNia.Domain.Services.Validation;
    using Eldatix.TorvaNia.Settings.Contracts;
    using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
    using Eldatix.TorvaNia.Stock.Contracts.Validation;
    using Eldatix.TorvaNia.Stock.Crosscutting;
    using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
    using Eldatix.TorvaNia.Stock.Lookups;

    public class TransferListItemValidationService : StockEntityValidationService<TransferListItem>,
        ITransferListItemValidationService
    {
        private readonly IGeneralSettingsService _generalSettingsService;
        private readonly IItemRepository _itemRepository;

        public TransferListItemValidationService(
            ITransferListItemRepository repository,
            IItemRepository itemRepository,
            IGeneralSettingsService generalSettings,
            StockEventSource log)
            : base(repository, log)
        {
            _generalSettingsService = generalSettings;
            _itemRepository = itemRepository;
        }

        /// <summary>
        /// Reading an item is refused entirely while transfers are disabled. Otherwise the base
        /// rules decide.
        /// </summary>
        protected override EntityValidationResult OnValidateBeforeGet(string id)
        {
            var generalSettingGroup = _generalSettingsService.GetGeneralSettingGroup();
            if (!generalSettingGroup.CustomerSettings.EnableTransfers.GetValueOrDefault())
            {
                StockLog.EntityDisabledForCurrentInstallationType(Operation.Change.ToString(), "TransferList");
                return Critical("StockToStockTransfersAreDisabledByCurrentInstallationType");
            }

            return base.OnValidateBeforeGet(id);
        }

        /// <summary>
        /// Only the no-reduction checks run here. The shared checks go through
        /// OnValidateBeforeAddOrUpdate.
        /// </summary>
        protected override EntityValidationResult OnValidateBeforeUpdate(string id, TransferListItem entity)
        {
            return ValidateOnUpdate(id, entity);
        }

        /// <summary>
        /// The update checks run only when the sync-mode Validate result is not critical, so the
        /// first critical result is the one returned.
        /// </summary>
        public EntityValidationResult ValidateBeforeUpdateSync(
            string id,
            TransferListItem entity)
        {
            var result = Validate(entity, Operation.Modify, true);
            return result.IsCritical ? result : ValidateOnUpdate(id, entity);
        }

        protected override EntityValidationResult OnValidateBeforeAddOrUpdate(TransferListItem entity, Operation operation)
        {
            return Validate(entity, operation, false);
        }

        /// <summary>
        /// The entity is compared with the stored copy that the repository returns for the same id.
        /// </summary>
        private EntityValidationResult ValidateOnUpdate(string id, TransferListItem entity)
        {
            var source = Repository.Get(id);

            // A picked quantity may only grow or go from null to a value. Stored 5 and new 3
            // fails, and stored 5 and new null fails. Stored null and new 2 passes, because a
            // lifted comparison with null is false.
            if (source.PickedQuantity > entity.PickedQuantity || (source.PickedQuantity != null && entity.PickedQuantity == null))
            {
                StockLog.PickedQuantityCannotReduced(entity, source.PickedQuantity);
                return Critical("PickedQuantityCannotBeReduced");
            }

            // The same rule applies to the restocked quantity, but this failure is not logged.
            if (source.RestockedQuantity > entity.RestockedQuantity || (source.RestockedQuantity != null && entity.RestockedQuantity == null))
            {
                return Critical("RestockedQuantityCannotBeReduced");
            }

            return base.OnValidateBeforeUpdate(id, entity);
        }


        private EntityValidationResult Validate(
            TransferListItem entity,
            Operation operation,
            bool isSync)
        {
            var generalSettingGroup = _generalSettingsService.GetGeneralSettingGroup();
            if (!generalSettingGroup.CustomerSettings.EnableTransfers.GetValueOrDefault())
            {
                StockLog.EntityDisabledForCurrentInstallationType(Operation.Change.ToString(), "TransferList");
                return Critical("StockToStockTransfersAreDisabledByCurrentInstallationType");
            }

            // Restocked may not exceed picked, and this is checked only when both are set. For
            // example, picked 2 with restocked 3 fails.
            if (entity.PickedQuantity < entity.RestockedQuantity && (entity.PickedQuantity != null && entity.RestockedQuantity != null))
            {
                StockLog.TransferListItemQuantitesAreInvalid(operation, entity);
                return Critical("TransferListItemQuantitiesError");
            }


            // Outside sync, neither picked nor restocked may exceed requested. For example,
            // requested 4 with picked 5 fails.
            if (!isSync && ((entity.RequestedQuantity < entity.PickedQuantity && entity.PickedQuantity != null) ||
                            (entity.RequestedQuantity < entity.RestockedQuantity && entity.RestockedQuantity != null)))
            {
                StockLog.TransferListItemQuantitesAreInvalid(operation, entity);
                return Critical("TransferListItemQuantitiesError");
            }

            // Outside sync, the requested quantity must be positive. Sync updates skip this check.
            if (!isSync && entity.RequestedQuantity <= 0)
            {
                StockLog.RequestedQuantityCannotBeLessOrEqualThanZero(operation, entity);
                return Critical("RequestedQuantityMustBeGreaterThanZero");
            }

            // The item is looked up once and reused below. An unknown item id gives null, which
            // passes the serialized check and the status check.
            var item = _itemRepository.Get(entity.ItemId);
            // A serialized item can be requested only as exactly one unit, and this check also
            // applies in sync mode.
            if (item?.IsSerialized == true && entity.RequestedQuantity != 1)
            {
                StockLog.RequestedQuantityCannotBeLessOrEqualThanZero(operation, entity);
                return Critical("RequestedQuantityOfSerializedItemMustBeOne");
            }

            // Outside sync, a non-serialized or unknown item counts as a duplicate when another
            // row in the same list has the same ItemId, a different Id and no Rule. Rows that
            // carry a Rule are ignored, and serialized items may appear more than once.
            if (!isSync && entity.ItemId != null)
            {
                if (item == null || !item.IsSerialized)
                {
                    var anyDuplicate = Repository.Get().Any(x =>
                        x.ItemId == entity.ItemId && x.TransferListId == entity.TransferListId &&
                        x.Id != entity.Id && x.Rule == null);

                    if (anyDuplicate)
                    {
                        StockLog.ItemAlreadyInTheList(operation.ToString(), entity.ItemId, entity.TransferListId);
                        return Critical("ItemAlreadyInTheList");
                    }
                }
            }

            // Only adds check the status, which must be Released, Stocked, Outgoing or Missing.
            // Updates keep whatever status the item has.
            if (operation == Operation.Add &&
                item != null &&
                item.Status != ItemStatus.Released &&
                item.Status != ItemStatus.Stocked &&
                item.Status != ItemStatus.Outgoing &&
                item.Status != ItemStatus.Missing)
            {
                StockLog.ItemStatusMustBeReleasedOrOutgoing(operation.ToString(), entity.ItemId, entity.TransferListId);
                return Critical("ItemStatusMustBeReleasedOrOutgoing");
            }

            return base.OnValidateBeforeAddOrUpdate(entity, operation);
        }

        /// <summary>
        /// While transfers are disabled, deletes are refused before the base rules run.
        /// </summary>
        protected override EntityValidationResult OnValidateBeforeDelete(string id)
        {
            var generalSettingGroup = _generalSettingsService.GetGeneralSettingGroup();
            if (!generalSettingGroup.CustomerSettings.EnableTransfers.GetValueOrDefault())
            {
                StockLog.EntityDisabledForCurrentInstallationType(Operation.Change.ToString(), "TransferList");
                return Critical("StockToStockTransfersAreDisabledByCurrentInstallationType");
            }

            return base.OnValidateBeforeDelete(id);
        }

        protected override IDictionary<TransferListItem, EntityValidationResult> OnValidateBeforeDeleteMany(
            IReadOnlyCollection<TransferListItem> entities)
        {

            // The base bulk validation is passed to AggregateCritical as a callback, together with
            // the per-entity results built here.
            return this.ValidateDeleteMany(entities).AggregateCritical(x =>
            {
                return base.OnValidateBeforeDeleteMany(entities);
            });
        }

        private IDictionary<TransferListItem, EntityValidationResult> ValidateDeleteMany(IReadOnlyCollection<TransferListItem> entities)
        {
            // A null or empty batch returns an empty dictionary without reading the settings.
            if (entities == null || !entities.Any())
            {
                return new Dictionary<TransferListItem, EntityValidationResult>();
            }

            var generalSettingGroup = _generalSettingsService.GetGeneralSettingGroup();
            if (!generalSettingGroup.CustomerSettings.EnableTransfers.GetValueOrDefault())
            {
                StockLog.EntityDisabledForCurrentInstallationType(Operation.Change.ToString(), "TransferList");
                // When transfers are disabled, every entity gets the same critical result, and the
                // event is logged once for the whole batch.
                return entities.ToDictionary(x => x, x => Critical("StockToStockTransfersAreDisabledByCurrentInstallationType"));
            }

            // ToDictionary throws if the batch holds two entities that compare as equal keys.
            return entities.ToDictionary(x => x, x => Ok());
        }
    }
}
