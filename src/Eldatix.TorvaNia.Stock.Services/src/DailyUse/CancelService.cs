/*
 * Cancels quantities that were not received on item actions, records each cancellation as an event
 * and writes the changed quantities back. Transform is an iterator that pairs each affected item
 * action with a new cancel entity, setting the action's not-received quantity as it goes. AddMany
 * consumes those pairs grouped by item and builds and inserts a CancelOrderQuantityEvent for each
 * non-transfer entity, one per serial-number split. It then either rewrites the transfer line or
 * persists the updated action quantities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Extensions;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Helpers;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Lookups;

using CancelDataModel = Eldatix.TorvaNia.Stock.DailyUse.Cancel;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public class CancelService : ICancelService
    {
        private readonly IItemActionService _itemActionService;
        private readonly IItemActionListService _itemActionListService;
        private readonly IDailyUseItemDeviceAssignmentService _itemDeviceAssignmentService;
        private readonly ICancelOrderQuantityEventService _cancelOrderQuantityEventService;

        private readonly IDailyUseItemCustomFieldValueService _itemCustomFieldValueService;

        private readonly IVendorSettingsRepository _vendorSettingsRepository;
        private readonly ISettingsViewRepository _settings;
        
        /// <summary>
        /// Passed to SplitAndCloneBySerialNumbersIfAny so one cancel entity can be cloned into one
        /// operation per serial number.
        /// </summary>
        private readonly ObjectCopier _copier;

        public CancelService(IItemActionService itemActionService, 
            IItemActionListService itemActionListService, 
            IDailyUseItemDeviceAssignmentService itemDeviceAssignmentService,
            ICancelOrderQuantityEventService cancelOrderQuantityEventService,
            IVendorSettingsRepository vendorSettingsRepository,
            ISettingsViewRepository settings,
            IDailyUseItemCustomFieldValueService itemCustomFieldValueService, ObjectCopier copier)
        {
            _itemActionService = itemActionService;
            _itemActionListService = itemActionListService;
            _itemDeviceAssignmentService = itemDeviceAssignmentService;
            _cancelOrderQuantityEventService = cancelOrderQuantityEventService;
            _vendorSettingsRepository = vendorSettingsRepository;
            _settings = settings;
            _itemCustomFieldValueService = itemCustomFieldValueService;
            _copier = copier;
        }

        #region ICancelService implementation

        /// <summary>
        /// Runs lazily: nothing is read and no exception is thrown until the result is enumerated.
        /// Views whose NotReceivedQuantity is zero are skipped.
        /// </summary>
        public IEnumerable<ActionCancelPair> Transform(ItemActionQuantityView[] views, string deviceId)
        {
            foreach (var view in views.Where(v => v.NotReceivedQuantity != 0))
            {
                var itemActions = new List<ItemActionView>();
                var itemActionList = _itemActionListService.GetView(view.ItemActionListId);
                // A missing action list leaves Type null, which is not Issue, so a serialized view
                // then still counts as serialized.
                var serialized = view.IsSerialized && itemActionList?.Type != ItemActionType.Issue;

                if (serialized)
                {
                    // Serialized cancels take unit actions that have no serial number yet and no
                    // pending not-received quantity, as many as the view asks for.
                    itemActions.AddRange(
                        _itemActionService
                            .GetViews(view.ItemActionListId, view.ItemId)
                            .Where(x => string.IsNullOrEmpty(x.SerialNumber) && (x.NotReceivedQuantity ?? 0) == 0)
                            .Take(view.NotReceivedQuantity));
                    // Example: a view cancelling 3 with only 2 matching actions throws here
                    // instead of cancelling part of the quantity.
                    if (itemActions.Count != view.NotReceivedQuantity) throw new InvalidOperationException("ItemActions not found for canceling quantity of serialized item.");
                }
                else
                {
                    // Non-serialized cancels target the single action whose Id matches the view.
                    itemActions.Add(_itemActionService.GetView(view.Id));
                    if (itemActions.Contains(null)) throw new InvalidOperationException("ItemAction not found for canceling quantity.");
                }

                foreach (var itemAction in itemActions)
                {
                    // The view object is changed in place before being yielded. Example: an
                    // existing 2 plus a view quantity of 3 gives 5; each serialized unit action
                    // gets 1.
                    itemAction.NotReceivedQuantity = serialized ? 1 : (itemAction.NotReceivedQuantity ?? 0) + view.NotReceivedQuantity;
                    var operationEntity = new CancelDataModel
                    {
                        ItemActionListId = ((itemActionList?.IsOrder() ?? false) ||
                                            itemActionList?.Type == ItemActionType.Transfer)
                            ? itemActionList?.ItemActionListId : null,
                        TotalPrice = itemAction.TotalPrice,
                        Reference = itemActionList?.Reference,
                        ItemActionType = itemActionList?.Type,
                        UserName = Thread.CurrentPrincipal.GetUserName(),
                        ItemId = itemAction.ItemId,
                        DeviceId = deviceId,
                        Quantity = serialized ? 1 : view.NotReceivedQuantity,
                        VendorId = itemActionList?.VendorId
                    };
                    yield return new ActionCancelPair(itemAction, operationEntity);
                }
            }
        }

        public IEnumerable<ItemActionView> AddMany(IEnumerable<ActionCancelPair> pairs, string deviceId, bool forTransfer)
        {
            // Single throws unless exactly one settings row exists.
            var settings = _settings.Get().Single();
            var customFields = _itemCustomFieldValueService.GetLegacyCustomFields();
            var sfiItemCustomFields = _itemCustomFieldValueService.GetSfiItemCustomFields(customFields);
            
            // Grouping by ItemId keeps the pairs of one item together, in their original order
            // within the group.
            foreach (var group in pairs.GroupBy(x => x.ItemAction.ItemId))
            {
                foreach (var pair in group)
                {
                    foreach (var entity in pair.Entities)
                    {
                        // Transfer entities produce no event and only reach the update step below.
                        if (entity.ItemActionType != ItemActionType.Transfer)
                        {
                            // Single throws if the item is not assigned to the entity's device or
                            // is assigned more than once.
                            var itemView = _itemDeviceAssignmentService.GetEntitiesIncludedViews(entity.DeviceId).Single(v => v.ItemId == entity.ItemId);
                            var customFieldValues = itemView.Item.GetSFIItemCustomFieldValues(customFields);
                            entity.Id = Guid.NewGuid().ToString();

                            foreach (var operation in entity.SplitAndCloneBySerialNumbersIfAny(_copier))
                            {
                                // Each split operation gets its own new Id, separate from the Id
                                // just given to the parent entity.
                                operation.Id = Guid.NewGuid().ToString();
                                // The entity's vendor wins, with the action list's vendor as
                                // fallback.
                                var vendorId =
                                    entity.VendorId ??
                                    _itemActionListService.GetView(pair.ItemAction.ItemActionListId)?.VendorId;
                                var pricingVendorSettings =
                                    _vendorSettingsRepository.Get(vendorId);

                                // These are the settings of the item's own vendor, which can
                                // differ from the pricing vendor above.
                                var vendorSettings = itemView.Item.VendorItem != null
                                    ? _vendorSettingsRepository.Get(itemView.Item.VendorItem.VendorId)
                                    : null;

                                var pricePerPiece = itemView.Item.VendorItem?.PricePerPiece ?? 0;

                                // Converts the vendor item's piece price with the pricing vendor's
                                // rates. It is used only when the action carries no usable price.
                                var exchangeRatePricePerPiece =
                                    CurrencyConversion.ToSystem(pricingVendorSettings?.CurrencyRationFrom,
                                        pricingVendorSettings?.CurrencyRationTo, pricePerPiece);

                                var @event = new CancelOrderQuantityEvent().FillEvent(operation, EventType.CancelQuantity,
                                    itemView, null, pricingVendorSettings, vendorSettings, settings,
                                    sfiItemCustomFields, customFieldValues);

                                @event.OrderReference = operation.Reference;
                                @event.OrderId = operation.ItemActionListId;
                                @event.AcquisitionType = operation.ItemActionType.GetBusinessType();
                                // ?? binds looser than / and *, so any null among TotalPrice,
                                // TotalQuantity or Quantity falls back to the converted piece
                                // price. Example: TotalPrice 100, TotalQuantity 4 and Quantity 1
                                // give 25.
                                @event.TotalPrice = pair.ItemAction.TotalPrice / pair.ItemAction.TotalQuantity * @event.Quantity ??
                                                    exchangeRatePricePerPiece * @event.Quantity;

                                // Same split as above, but the fallback uses the unconverted piece
                                // price.
                                @event.PurchaseTotalPrice = pair.ItemAction.PurchaseTotalPrice / pair.ItemAction.TotalQuantity * @event.Quantity ??
                                                            pricePerPiece * @event.Quantity;
                                // Has no fallback, so it stays null when any operand is null.
                                @event.PurchaseTotalGrossPrice = pair.ItemAction.PurchaseTotalGrossPrice / pair.ItemAction.TotalQuantity *
                                                                 @event.Quantity;
                                @event.UnitOfMeasure = pair.ItemAction.Units?.DispenseUnit?.ToString();
                                // Purchase unit and purchased quantity are set only for Issue
                                // actions and left null otherwise.
                                @event.PurchaseUnitOfMeasure = operation.ItemActionType == ItemActionType.Issue
                                    ? pair.ItemAction.Units?.PurchaseUnit?.ToString()
                                    : null;
                                @event.PurchasedQuantity = operation.ItemActionType == ItemActionType.Issue
                                    ? pair.ItemAction.Units?.FromDispenseQuantity(operation.Quantity)
                                    : null;
                                // Purchase currency follows the pricing vendor when known, while
                                // Currency and CurrencyPosition always come from the system
                                // settings.
                                @event.PurchaseCurrency = pricingVendorSettings?.Currency ?? settings.Currency;
                                @event.PurchaseCurrencyPosition = pricingVendorSettings?.CurrencyPosition?.ToString() ?? settings.CurrencyPosition;
                                @event.Currency = settings.Currency;
                                @event.CurrencyPosition = settings.CurrencyPosition;
                                @event.LineReference = pair.ItemAction.LineReference;

                                // Runs after every field above is assigned, so any value it sets
                                // is the one that gets inserted.
                                ServiceVendorHelper.Update(@event, itemView.Item, pricingVendorSettings, _vendorSettingsRepository);

                                _cancelOrderQuantityEventService.Insert(@event);

                            }
                        }
                    }
                    // Runs once per pair, after that pair's events, whether or not any event was
                    // created.
                    if (forTransfer)
                    {
                        if (pair.ItemAction.IsSerialized)
                        {
                            // Serialized transfers rewrite the existing action with quantity 1 and
                            // its serial number.
                            _itemActionService.UpdateItem(pair.ItemAction.Id,
                                pair.ItemAction.TotalQuantity, null, 1,
                                LocationAssignmentRule.Sequential, pair.ItemAction.SerialNumber, pair.ItemAction.DeviceId);
                        }
                        else
                        {
                            // First throws if the pair has no entities. Non-serialized transfers
                            // add a new list line carrying the cancelled quantity.
                            var entity = pair.Entities.First();

                            _itemActionService.AddActionListItem(pair.ItemAction.ItemActionListId,
                                entity.ItemId,
                                null,
                                pair.ItemAction.Units,
                                0,
                                entity.Quantity,
                                0,
                                null,
                                LocationAssignmentRule.Sequential);
                        }
                    }
                    else
                    {
                        // Persists the NotReceivedQuantity that Transform set on the action.
                        _itemActionService.UpdateQuantities(pair.ItemAction);
                    }
                }
            }           
            
            // Select is lazy, so the returned sequence reads pairs again when it is enumerated.
            return pairs.Select(x => x.ItemAction);
        }

        #endregion
    }
}
