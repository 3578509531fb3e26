/*
 * Raises an ordered item line when more units come in than were ordered, and records the surplus
 * as a purchase event. HandleOverstocking compares the received or restocked count plus the
 * not-received count against the line's total. When that sum is larger, it lifts the total to
 * match and scales the three prices at the same unit price. It then saves the quantities and
 * builds a Purchased event for the difference from the device assignment, the order list, vendor
 * settings and global settings. When there is no surplus it returns false and leaves the view
 * unchanged.
 */
using System;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Extensions;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.Administration;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public sealed class OverstockingService : IOverstockingService
    {
        private readonly IItemActionService _itemActionService;
        private readonly IItemActionListService _itemActionListService;
        private readonly IDailyUseItemDeviceAssignmentService _deviceAssignmentService;
        private readonly IPurchasedEventService _purchasedEventService;
        private readonly IVendorSettingsRepository _vendorSettingsRepository;
        private readonly ISettingsViewRepository _settings;

        public OverstockingService(IItemActionService itemActionService,
            IItemActionListService itemActionListService,
            IDailyUseItemDeviceAssignmentService deviceAssignmentService,
            IPurchasedEventService purchasedEventService,
            IVendorSettingsRepository vendorSettingsRepository,
            ISettingsViewRepository settings)
        {
            _itemActionService = itemActionService;
            _itemActionListService = itemActionListService;
            _deviceAssignmentService = deviceAssignmentService;
            _purchasedEventService = purchasedEventService;
            _vendorSettingsRepository = vendorSettingsRepository;
            _settings = settings;
        }

        /// <summary>
        /// Returns true only after an event has been inserted. The custom field arguments are used
        /// only to fill that event.
        /// </summary>
        public bool HandleOverstocking(ItemActionView itemActionView, System.Collections.Generic.IReadOnlyDictionary<string, CustomFieldView> customFields, string[] legacyCustomFields)
        {

            // Restocked and received counts are not added together; the larger one wins, with null
            // read as zero. For example, restocked 8 and received 10 give 10.
            var totalReceivedQuantity = Math.Max(itemActionView.RestockedQuantity ?? 0, itemActionView.ReceivedQuantity ?? 0);
            // Example: total 10, received 10 and not received 2 give 12, which is more than 10, so
            // processing continues. A sum of 10 or less returns here.
            if (itemActionView.TotalQuantity >= totalReceivedQuantity + (itemActionView.NotReceivedQuantity ?? 0))
            {
                return false;
            }

            // The original values are kept so the deltas for the event can be worked out after the
            // view is overwritten.
            var initialtotalQuantity = itemActionView.TotalQuantity;
            var initialtotalPrice = itemActionView.TotalPrice;
            var initialpurchaseTotalPrice = itemActionView.PurchaseTotalPrice;
            var initialpurchaseTotalGrossPrice = itemActionView.PurchaseTotalGrossPrice;

            itemActionView.TotalQuantity = totalReceivedQuantity + (itemActionView.NotReceivedQuantity ?? 0);
            itemActionView.AvailableQuantity = itemActionView.TotalQuantity;

            // Always positive past the guard; in the example 12 - 10 = 2.
            var quantityDif = itemActionView.TotalQuantity - initialtotalQuantity;

            // Each price is divided by the old quantity and multiplied by the new one, which keeps
            // the unit price. For example, 100 for 10 units becomes 10 per unit, so 120 for 12
            // units.
            itemActionView.TotalPrice = ((itemActionView.TotalPrice / initialtotalQuantity) * itemActionView.TotalQuantity);
            itemActionView.PurchaseTotalPrice = ((itemActionView.PurchaseTotalPrice / initialtotalQuantity) * itemActionView.TotalQuantity);
            itemActionView.PurchaseTotalGrossPrice = ((itemActionView.PurchaseTotalGrossPrice / initialtotalQuantity) * itemActionView.TotalQuantity);

            // The event carries only the added cost, such as 120 - 100 = 20, not the new totals.
            var totalPrice = itemActionView.TotalPrice - initialtotalPrice;
            var purchaseTotalPrice = itemActionView.PurchaseTotalPrice - initialpurchaseTotalPrice;
            var purchaseTotalGrossPrice = itemActionView.PurchaseTotalGrossPrice - initialpurchaseTotalGrossPrice;

            // Quantities are saved before any lookup below, so an exception further down leaves
            // the updated line in place without an event.
            _itemActionService.UpdateQuantities(itemActionView);

            // Single throws unless the device has exactly one assignment for this item.
            var deviceAssignment = _deviceAssignmentService.GetEntitiesIncludedViews(itemActionView.DeviceId).Single(v => v.ItemId == itemActionView.ItemId);
            var itemActionList = _itemActionListService.GetView(itemActionView.ItemActionListId);

            var vendorSettings = _vendorSettingsRepository.Get(itemActionList.VendorId);
            // Item-level vendor settings are looked up only when the item has a vendor item with a
            // vendor id; otherwise they stay null.
            var itemVendorSettings = deviceAssignment.Item.VendorItem?.VendorId == null ? null : _vendorSettingsRepository.Get(deviceAssignment.Item.VendorItem.VendorId);

            // Exactly one settings row must exist, or Single throws.
            var settingViews = _settings.Get().Single();

            var purchasedEvent = new PurchasedEvent();

            // Quantity is the surplus, not the new total, and each event gets a fresh id.
            var operationEntity = new Purchased
            {
                Id = Guid.NewGuid().ToString(),
                Type = itemActionList.GetBusinessType(),
                ItemActionListId = itemActionView.ItemActionListId,
                Reference = itemActionList.Reference,
                OrderCode = itemActionView.OrderCode,

                UserName = Thread.CurrentPrincipal.GetUserName(),

                ItemId = itemActionView.ItemId,
                DeviceId = itemActionView.DeviceId,
                Quantity = quantityDif,
                VendorId = itemActionList.VendorId,
            };

            var eventModel = DailyUseOperationExtensions.FillEventFromItemActionEntity(
                purchasedEvent,
                operationEntity,
                EventType.Purchased,
                deviceAssignment,
                null,
                vendorSettings,
                itemVendorSettings,
                settingViews,
                customFields,
                deviceAssignment.Item.GetSFIItemCustomFieldValues(legacyCustomFields));

            eventModel.PurchaseOrderId = itemActionList.ItemActionListId;
            eventModel.ItemOwnCategory = eventModel.CategoryName;
            eventModel.ItemIsSerialized = eventModel.IsSerialized;

            // Null price deltas become zero; the gross delta is passed through unchanged.
            eventModel.TotalPrice = totalPrice ?? default(decimal);
            eventModel.PurchaseTotalPrice = purchaseTotalPrice ?? default(decimal);
            eventModel.PurchaseTotalGrossPrice = purchaseTotalGrossPrice;
            // Purchase currency prefers the order vendor's settings and falls back to the global
            // settings. Currency and CurrencyPosition below always come from the global settings.
            eventModel.PurchaseCurrency = vendorSettings?.Currency ?? settingViews?.Currency;
            eventModel.PurchaseCurrencyPosition = vendorSettings?.CurrencyPosition.ToString() ?? settingViews.CurrencyPosition;
            eventModel.OrderCreatedDate = DateTimeOffset.UtcNow;
            // The prefix marks entries that this surplus handling added to the order.
            eventModel.AddedToOrderBy = $"[overstock] {Thread.CurrentPrincipal.GetUserName()}";
            eventModel.UnitOfMeasure = itemActionView.Units?.DispenseUnit?.ToString();
            eventModel.PurchaseUnitOfMeasure = itemActionView.Units?.PurchaseUnit.ToString();
            // Converts the surplus from dispense units to purchase units; the result is null when
            // the line has no unit data.
            eventModel.PurchasedQuantity = itemActionView.Units?.FromDispenseQuantity(quantityDif);
            eventModel.Currency = settingViews?.Currency;
            eventModel.CurrencyPosition = settingViews?.CurrencyPosition;
            eventModel.LineReference = itemActionView.LineReference;

            // Vendor-related fields are adjusted on the event before it is stored.
            ServiceVendorHelper.Update(eventModel, deviceAssignment.Item, vendorSettings, _vendorSettingsRepository);

            _purchasedEventService.Insert(eventModel);

            return true;
        }
    }
}
