/*
 * Validates item actions, the per-item quantities of an action list. An update is rejected if any
 * quantity exceeds 999999 or is lower than the stored value, so quantities can only stay the same
 * or grow. ValidateBeforeUpdate turns a view into an entity and runs the existence check, the
 * shared add-or-update rules and then the update rules in that order. Transfer-location lookups
 * depend on the settings allowing transfers, and removing an item action from a device needs only
 * the item action to exist.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.EventSource;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Validation
{
    public class ItemActionValidationService : EntityValidationService<ItemAction>, IItemActionValidationService
    {
        private readonly IItemActionService _itemActionService;
        private readonly IReadOnlySettingsService _settingsService;

        public ItemActionValidationService(IItemActionRepository repository, IItemActionService itemActionService, IReadOnlySettingsService settingsService, IEventSource log)
            : base(repository, log)
        {
            this._itemActionService = itemActionService;
            this._settingsService = settingsService;
        }

        public EntityValidationResult ValidateBeforeGetLocationsForTransfer(ItemActionForPickView entity)
        {
            if (this._settingsService.Get().Single().IsTransferAllowed == false)
            {
                return Critical("StockToStockTransfersAreDisabledByCurrentInstallationType");
            }
            return Ok();
        }

        protected override EntityValidationResult OnValidateBeforeUpdate(string id, ItemAction entity)
        {
            // The same upper bound applies to each of the five quantities; a single one over it
            // rejects the update.
            var maximalQuantity = 999999;
            if (entity.TotalQuantity > maximalQuantity
                || entity.AvailableQuantity > maximalQuantity
                || entity.ReceivedQuantity > maximalQuantity
                || entity.NotReceivedQuantity > maximalQuantity
                || entity.RestockedQuantity > maximalQuantity)
            {
                return Critical("QuantityMustBeLessOrEqualToMaxValue");
            }

            // Loads the stored values so each new quantity can be compared with them.
            var original = this._itemActionService.GetView(id);

            // Each quantity may stay equal or grow. For example, received 5 to 5 or 6 passes, but
            // received 5 to 4 fails even if every other quantity grows.
            var onlyIncrements = !(original.AvailableQuantity > entity.AvailableQuantity)
                && !(original.ReceivedQuantity > entity.ReceivedQuantity)
                && !(original.NotReceivedQuantity > entity.NotReceivedQuantity)
                && !(original.RestockedQuantity > entity.RestockedQuantity)
                && original.TotalQuantity <= entity.TotalQuantity;

            if (!onlyIncrements)
            {
                return Critical("UnableToDecreaseQuantity");
            }

            return base.OnValidateBeforeUpdate(id, entity);
        }

        public EntityValidationResult ValidateBeforeUpdate(ItemActionView itemActionView)
        {
            // Copies only these view fields into a new entity, which is what the rules below
            // check.
            var entity = new ItemAction
                             {
                                 Id = itemActionView.Id,
                                 ItemActionListId = itemActionView.ItemActionListId,
                                 ItemId = itemActionView.ItemId,
                                 TotalQuantity = itemActionView.TotalQuantity,
                                 AvailableQuantity = itemActionView.AvailableQuantity,
                                 RestockedQuantity = itemActionView.RestockedQuantity,
                                 ReceivedQuantity = itemActionView.ReceivedQuantity,
                                 NotReceivedQuantity = itemActionView.NotReceivedQuantity,
                                 Version = itemActionView.Version,
                                 IsDeleted = itemActionView.IsDeleted
                             };

            // The existence check comes first, so a missing item action gives NotFound before any
            // quantity rule runs.
            if (this._itemActionService.GetView(entity.Id) == null)
            {
                this.Log.CannotModifyNonExistentEntity(entity, Operation.Update);
                return Critical("NotFound");
            }

            // The shared add-or-update rules run before the update rules, and a critical result
            // from them is returned without running OnValidateBeforeUpdate.
            var onPrepareValidate = this.OnValidateBeforeAddOrUpdate(entity, Operation.Update);

            if (!onPrepareValidate.IsCritical)
            {
                return this.OnValidateBeforeUpdate(entity.Id, entity);
            }

            return onPrepareValidate;
        }

        public EntityValidationResult ValidateBeforeRemoveFromDevice(string id)
        {
            // Check if Item Action related entity exists in data layer
            if (this._itemActionService.GetView(id) == null)
            {
                this.Log.CannotModifyNonExistentEntity(id, Operation.Delete);
                return Critical("NotFound");
            }

            return Ok();
        }
    }
}
