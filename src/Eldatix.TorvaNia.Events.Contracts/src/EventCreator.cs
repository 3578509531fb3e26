/*
 * Turns quantity changes on order lines into stored events for goods received, cancelled and
 * scrapped quantities. Each public extension method subtracts the old quantity in its parameters
 * from the new one and returns at once when the difference is zero. Otherwise it copies the
 * parameters into a new event and builds ExtraFields from the item's custom field values. It then
 * passes the object through FillLegacyCustomFields, stamps identity, user and time via
 * SetDefaults, and finally calls the service's Insert. AllEventTypes stands apart from that flow
 * and lists the concrete event classes this assembly exports.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model.Extensions;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Events.Contracts
{
    /// <summary>
    /// Holds extension methods only; the read-only AllEventTypes array is its only state.
    /// </summary>
    public static class EventCreator
    {
        /// <summary>
        /// Extension on IGoodsReceivedEventService that records only the delta of a goods receipt,
        /// so a repeated save with an unchanged ReceivedQuantity adds no event.
        /// </summary>
        public static void CreateGoodsReceivedEvent(this IGoodsReceivedEventService eventService, GoodsReceivedEventParams eventParams)
        {
            // This is the delta, not the running total. With OldReceivedQuantity 8 and
            // ReceivedQuantity 11, diff is 3 and becomes the event's Quantity; a reduction from 11
            // to 8 yields -3, which is still recorded.
            var diff = eventParams.ReceivedQuantity - eventParams.OldReceivedQuantity;
            // A zero change exits before any object is built, so neither SetDefaults nor Insert
            // runs.
            if (diff == 0)
            {
                return;
            }

            // Properties are copied by name, with three exceptions: Quantity takes diff,
            // IsSerialized takes ItemIsSerialized, and ExtraFields is built by ToDictionary from
            // the custom field values, the field definitions and a false flag.
            // FillLegacyCustomFields is applied to the finished object, and its return value is
            // what gets stamped and inserted.
            var goodsReceivedEvent = new GoodsReceivedEvent
            {
                AcquisitionType = eventParams.AcquisitionType,
                OrderId = eventParams.OrderId,
                OrderCode = eventParams.OrderCode,
                OrderReference = eventParams.OrderReference,
                StockId = eventParams.StockId,
                StockName = eventParams.StockName,
                DeviceId = eventParams.DeviceId,
                DeviceName = eventParams.DeviceName,
                ItemId = eventParams.ItemId,
                ItemExternalId = eventParams.ItemExternalId,
                ItemName = eventParams.ItemName,
                ItemTranslations = eventParams.ItemTranslations,
                ItemOwnClassification = eventParams.ItemOwnClassification,
                ItemType = eventParams.ItemType,
                ItemTypeText = eventParams.ItemTypeText,
                GLAccount = eventParams.GLAccount,
                SerialNumber = eventParams.SerialNumber,
                Quantity = diff,
                TotalPrice = eventParams.TotalPrice,
                PurchaseTotalPrice = eventParams.PurchaseTotalPrice,
                PurchaseTotalGrossPrice = eventParams.PurchaseTotalGrossPrice,
                PurchaseCurrency = eventParams.PurchaseCurrency,
                PurchaseCurrencyPosition = eventParams.PurchaseCurrencyPosition,
                CategoryId = eventParams.CategoryId,
                CategoryName = eventParams.CategoryName,
                CategoryPath = eventParams.CategoryPath,
                UnitOfMeasure = eventParams.UnitOfMeasure,
                PurchaseUnitOfMeasure = eventParams.PurchaseUnitOfMeasure,
                PurchasedQuantity = eventParams.PurchasedQuantity,
                VendorId = eventParams.VendorId,
                VendorBusinessId = eventParams.VendorBusinessId,
                VendorName = eventParams.VendorName,
                PurchasePackageQuantity = eventParams.PurchasePackageQuantity,
                ServiceType = eventParams.ServiceType,
                ServiceVendorId = eventParams.ServiceVendorId,
                ServiceVendorBusinessId = eventParams.ServiceVendorBusinessId,
                ServiceVendorName = eventParams.ServiceVendorName,
                ServiceCode = eventParams.ServiceCode,
                ManufacturerId = eventParams.ManufacturerId,
                ManufacturerBusinessId = eventParams.ManufacturerBusinessId,
                ManufacturerName = eventParams.ManufacturerName,
                ManufacturerItemId = eventParams.ManufacturerItemId,
                IsConsignment = eventParams.IsConsignment,
                IsSerialized = eventParams.ItemIsSerialized,
                ExtraFields = eventParams.ItemCustomFieldValues.ToDictionary(eventParams.CustomFields, false),
								Currency = eventParams.Currency,
                CurrencyPosition = eventParams.CurrencyPosition,
                LineReference = eventParams.LineReference,
                LeadTimeInDays = eventParams.LeadTimeInDays,
                ServiceLeadTimeInDays = eventParams.ServiceLeadTimeInDays,
                ServicePrice = eventParams.ServicePrice,
                MinQuantityForService = eventParams.MinQuantityForService,
                LotNumber = eventParams.LotNumber,
                PurchasePricePerPiece2 = eventParams.PurchasePricePerPiece2,
                PurchaseGrossPricePerPiece2 = eventParams.PurchaseGrossPricePerPiece2,
                PurchaseCurrency2 = eventParams.PurchaseCurrency2,
                PurchaseCurrencyPosition2 = eventParams.PurchaseCurrencyPosition2,
                PurchaseUnitOfMeasure2 = eventParams.PurchaseUnitOfMeasure2
                                            }.FillLegacyCustomFields(eventParams.ItemCustomFieldValues, eventParams.CustomFields);

            // SetDefaults runs after construction, so it overwrites anything set earlier for Id,
            // Type, Severity, TimeStamp, CustomerId and the user fields.
            SetDefaults(goodsReceivedEvent, EventType.GoodsReceived);
            // Insertion is left to the service; nothing here catches a failure it raises, so the
            // failure reaches the caller.
            eventService.Insert(goodsReceivedEvent);
        }

        /// <summary>
        /// Same flow as the goods received method, driven by CancelledQuantity against
        /// OldCancelledQuantity and tagged EventType.CancelOrderQuantity.
        /// </summary>
        public static void CreateCancelOrderQuantityEvent(this ICancelOrderQuantityEventService eventService, CancelOrderQuantityEventParams eventParams)
        {
            // For example, 2 previously cancelled and 5 now gives 3; going back from 5 to 2 gives
            // -3.
            var diff = eventParams.CancelledQuantity - eventParams.OldCancelledQuantity;
            // A zero difference skips construction, defaults and Insert.
            if (diff == 0)
            {
                return;
            }

            // Mirrors the goods received mapping but sets no LotNumber, because these parameters
            // carry none; ExtraFields again comes from ToDictionary with the field definitions and
            // a false flag.
            var cancelOrderQuantityEvent = new CancelOrderQuantityEvent
            {
                AcquisitionType = eventParams.AcquisitionType,
                OrderId = eventParams.OrderId,
                OrderCode = eventParams.OrderCode,
                OrderReference = eventParams.OrderReference,
                StockId = eventParams.StockId,
                StockName = eventParams.StockName,
                DeviceId = eventParams.DeviceId,
                DeviceName = eventParams.DeviceName,
                ItemId = eventParams.ItemId,
                ItemExternalId = eventParams.ItemExternalId,
                ItemName = eventParams.ItemName,
                ItemTranslations = eventParams.ItemTranslations,
                ItemOwnClassification = eventParams.ItemOwnClassification,
                ItemType = eventParams.ItemType,
                ItemTypeText = eventParams.ItemTypeText,
                GLAccount = eventParams.GLAccount,
                SerialNumber = eventParams.SerialNumber,
                Quantity = diff,
                TotalPrice = eventParams.TotalPrice,
                UnitOfMeasure = eventParams.UnitOfMeasure,
                PurchaseUnitOfMeasure = eventParams.PurchaseUnitOfMeasure,
                PurchasedQuantity = eventParams.PurchasedQuantity,
                PurchaseTotalPrice = eventParams.PurchaseTotalPrice,
                PurchaseTotalGrossPrice = eventParams.PurchaseTotalGrossPrice,
                PurchaseCurrency = eventParams.PurchaseCurrency,
                PurchaseCurrencyPosition = eventParams.PurchaseCurrencyPosition,
                VendorId = eventParams.VendorId,
                VendorBusinessId = eventParams.VendorBusinessId,
                VendorName = eventParams.VendorName,
                PurchasePackageQuantity = eventParams.PurchasePackageQuantity,
                ServiceVendorId = eventParams.ServiceVendorId,
                ServiceType = eventParams.ServiceType,
                ServiceVendorBusinessId = eventParams.ServiceVendorBusinessId,
                ServiceVendorName = eventParams.ServiceVendorName,
                ServiceCode = eventParams.ServiceCode,
                ManufacturerId = eventParams.ManufacturerId,
                ManufacturerBusinessId = eventParams.ManufacturerBusinessId,
                ManufacturerName = eventParams.ManufacturerName,
                ManufacturerItemId = eventParams.ManufacturerItemId,
                CategoryId = eventParams.CategoryId,
                CategoryName = eventParams.CategoryName,
                CategoryPath = eventParams.CategoryPath,
                IsConsignment = eventParams.IsConsignment,
                IsSerialized = eventParams.ItemIsSerialized,
                ExtraFields = eventParams.ItemCustomFieldValues.ToDictionary(eventParams.CustomFields, false),
				Currency = eventParams.Currency,
                CurrencyPosition = eventParams.CurrencyPosition,
                LineReference = eventParams.LineReference,
                LeadTimeInDays = eventParams.LeadTimeInDays,
                ServiceLeadTimeInDays = eventParams.ServiceLeadTimeInDays,
                ServicePrice = eventParams.ServicePrice,
                MinQuantityForService = eventParams.MinQuantityForService,
                PurchasePricePerPiece2 = eventParams.PurchasePricePerPiece2,
                PurchaseGrossPricePerPiece2 = eventParams.PurchaseGrossPricePerPiece2,
                PurchaseCurrency2 = eventParams.PurchaseCurrency2,
                PurchaseCurrencyPosition2 = eventParams.PurchaseCurrencyPosition2,
                PurchaseUnitOfMeasure2 = eventParams.PurchaseUnitOfMeasure2,
                                            }.FillLegacyCustomFields(eventParams.ItemCustomFieldValues, eventParams.CustomFields);

            // The Type set here tells this event apart from the goods received and scrap events
            // built the same way.
            SetDefaults(cancelOrderQuantityEvent, EventType.CancelOrderQuantity);
            // Inserted through the cancel service; nothing is returned to the caller either way.
            eventService.Insert(cancelOrderQuantityEvent);
        }

        /// <summary>
        /// Same flow for scrapped quantities, tagged EventType.ScrapOrderQuantity.
        /// </summary>
        public static void CreateScrapOrderQuantityEvent(this IScrapOrderQuantityEventService eventService, ScrapOrderQuantityEventParams eventParams)
        {
            // With OldScrappedQuantity 0 and ScrappedQuantity 4 the event records 4.
            var diff = eventParams.ScrappedQuantity - eventParams.OldScrappedQuantity;
            // An unchanged scrapped quantity returns before anything is built or inserted.
            if (diff == 0)
            {
                return;
            }

            // Differs from the other two mappings by copying IsAssembly instead of IsConsignment;
            // like the goods received event, it keeps LotNumber.
            var scrapOrderQuantityEvent = new ScrapOrderQuantityEvent
            {
                AcquisitionType = eventParams.AcquisitionType,
                OrderId = eventParams.OrderId,
                OrderCode = eventParams.OrderCode,
                OrderReference = eventParams.OrderReference,
                StockId = eventParams.StockId,
                StockName = eventParams.StockName,
                DeviceId = eventParams.DeviceId,
                DeviceName = eventParams.DeviceName,
                ItemId = eventParams.ItemId,
                ItemExternalId = eventParams.ItemExternalId,
                ItemName = eventParams.ItemName,
                ItemTranslations = eventParams.ItemTranslations,
                ItemOwnClassification = eventParams.ItemOwnClassification,
                ItemType = eventParams.ItemType,
                ItemTypeText = eventParams.ItemTypeText,
                SerialNumber = eventParams.SerialNumber,
                GLAccount = eventParams.GLAccount,
                Quantity = diff,
                UnitOfMeasure = eventParams.UnitOfMeasure,
                VendorId = eventParams.VendorId,
                VendorBusinessId = eventParams.VendorBusinessId,
                VendorName = eventParams.VendorName,
                PurchasePackageQuantity = eventParams.PurchasePackageQuantity,
                ManufacturerId = eventParams.ManufacturerId,
                ManufacturerBusinessId = eventParams.ManufacturerBusinessId,
                ManufacturerName = eventParams.ManufacturerName,
                ManufacturerItemId = eventParams.ManufacturerItemId,
                TotalPrice = eventParams.TotalPrice,
                PurchaseTotalPrice = eventParams.PurchaseTotalPrice,
                PurchaseTotalGrossPrice = eventParams.PurchaseTotalGrossPrice,
                PurchaseCurrency = eventParams.PurchaseCurrency,
                PurchaseCurrencyPosition = eventParams.PurchaseCurrencyPosition,
                PurchasedQuantity = eventParams.PurchasedQuantity,
                PurchaseUnitOfMeasure = eventParams.PurchaseUnitOfMeasure,
                CategoryId = eventParams.CategoryId,
                CategoryName = eventParams.CategoryName,
                CategoryPath = eventParams.CategoryPath,
                IsAssembly = eventParams.IsAssembly,
                IsSerialized = eventParams.ItemIsSerialized,
                ExtraFields = eventParams.ItemCustomFieldValues.ToDictionary(eventParams.CustomFields, false),
								Currency = eventParams.Currency,
                CurrencyPosition = eventParams.CurrencyPosition,
                ServiceVendorId = eventParams.ServiceVendorId,
                ServiceVendorBusinessId = eventParams.ServiceVendorBusinessId,
                ServiceVendorName = eventParams.ServiceVendorName,
                ServiceCode = eventParams.ServiceCode,
                ServiceType = eventParams.ServiceType,
                LineReference = eventParams.LineReference,
                LeadTimeInDays = eventParams.LeadTimeInDays,
                ServiceLeadTimeInDays = eventParams.ServiceLeadTimeInDays,
                ServicePrice = eventParams.ServicePrice,
                MinQuantityForService = eventParams.MinQuantityForService,
                LotNumber = eventParams.LotNumber,
                PurchasePricePerPiece2 = eventParams.PurchasePricePerPiece2,
                PurchaseGrossPricePerPiece2 = eventParams.PurchaseGrossPricePerPiece2,
                PurchaseCurrency2 = eventParams.PurchaseCurrency2,
                PurchaseCurrencyPosition2 = eventParams.PurchaseCurrencyPosition2,
                PurchaseUnitOfMeasure2 = eventParams.PurchaseUnitOfMeasure2
            }.FillLegacyCustomFields(eventParams.ItemCustomFieldValues, eventParams.CustomFields);

            // Must run before Insert so the stored event has its Id, user and timestamp.
            SetDefaults(scrapOrderQuantityEvent, EventType.ScrapOrderQuantity);
            // Passed to the scrap service's Insert only after all defaults are set.
            eventService.Insert(scrapOrderQuantityEvent);
        }

        /// <summary>
        /// Shared stamping for the three quantity events: identity, user, customer, severity, type
        /// and time. It takes a DailyUseEvent, so each of the three event classes must convert to
        /// it to be passed here.
        /// </summary>
        private static void SetDefaults(DailyUseEvent eventItem, EventType eventType)
        {
            // UTC, so TimeStamp carries a zero offset.
            var now = DateTimeOffset.UtcNow;

            // The current thread's principal supplies the user name, full name, role (stored as
            // UserGroupName) and customer id. This must therefore run on the thread that holds the
            // acting user.
            eventItem.Username = Thread.CurrentPrincipal.GetUserName();
            eventItem.UserFullName = Thread.CurrentPrincipal.GetUserFullName();
            eventItem.UserGroupName = Thread.CurrentPrincipal.GetRole();
            // Uses GetCustomerId here, while SystemEvent uses TryGetCustomerId.
            eventItem.CustomerId = Thread.CurrentPrincipal.GetCustomerId();
            // A fresh GUID string on each call, so two events built from the same parameters never
            // share an Id.
            eventItem.Id = Guid.NewGuid().ToString();
            // Severity is always Information. CreatedOn, LastUpdatedOn, CreatedByEnvironment and
            // TransactionId are not touched here.
            eventItem.Severity = EventSeverity.Information;
            eventItem.Type = eventType;
            eventItem.TimeStamp = now;
        }

        /// <summary>
        /// Computed once during type initialization. It holds every public, non-abstract type in
        /// this assembly that derives from Event, directly or through DeviceEvent. Event itself and
        /// abstract bases such as DeviceEvent are excluded, and types from other assemblies are
        /// never included.
        /// </summary>
        public static readonly Type[] AllEventTypes = Assembly.GetExecutingAssembly().GetExportedTypes()
                .Where(x => !x.IsAbstract && x.IsSubclassOf(typeof(Event))).ToArray();
    }
}
