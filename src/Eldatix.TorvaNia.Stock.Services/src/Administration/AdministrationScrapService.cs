/*
 * Scraps quantities that were picked to devices. For each requested scrap, ScrapItems loads the
 * pick and builds a daily-use scrap record from the pick's item, device, serial number, stock
 * location and cost allocation. Add then writes scrap and usage-cost events, marks serialized
 * instances as scrapped, records a returned quantity and updates the pick. Vendors, manufacturers,
 * vendor currencies, custom fields and item translations are fetched once per call and passed down
 * through a private DataContext. ScrapItems stores general settings in instance fields that later
 * helpers read, so those helpers depend on it running first. After every scrap is processed, each
 * affected device is asked to synchronize and notification emails are sent.
 */
namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Threading;
    using Eldatix.TorvaNia.Events.Contracts;
    using Eldatix.TorvaNia.Events.Contracts.DailyUse;
    using Eldatix.TorvaNia.Events.Contracts.Services;
    using Eldatix.TorvaNia.Infrastructure.Data;
    using Eldatix.TorvaNia.MasterData.Client;
    using Eldatix.TorvaNia.MasterData.Client.Proxies;
    using Newtonsoft.Json;
    using Eldatix.TorvaNia.Notifications.Client.Contracts;
    using Eldatix.TorvaNia.Security;
    using Eldatix.TorvaNia.Settings.Contracts;
    using Eldatix.TorvaNia.Domain.Model;
    using Eldatix.TorvaNia.Domain.Model.Lookups;
    using Eldatix.TorvaNia.Infrastructure;
    using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
    using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
    using Eldatix.TorvaNia.Stock.Contracts.Services;
    using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
    using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
    using Eldatix.TorvaNia.Stock.Lookups;
    using Eldatix.TorvaNia.Stock.DailyUse;
    using Eldatix.TorvaNia.Stock.Administration;
    using Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions;
    using Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers;
    using Eldatix.TorvaNia.Stock.DailyUse;
    using CommandVendorSettings = Eldatix.TorvaNia.Stock.DailyUse.VendorSettings;
    using Scrap = Eldatix.TorvaNia.Stock.Administration.Scrap;

    public class AdministrationScrapService : IAdministrationScrapService
    {
        private readonly IPickRepository _pickRepository;
        private readonly IReturnedQuantityRepository _returnedQuantityRepository;
        private readonly IDeviceRepository _deviceRepository;
        private readonly IItemRepository _itemRepository;
        private readonly ICustomFieldService _customFieldService;
        private readonly IItemDeviceAssignmentService _deviceAssignmentService;
        private readonly ISerializedItemInstanceService _serializedItemInstanceService;
        private readonly IItemTranslationRepository _itemTranslationRepository;
        private readonly IItemNotificationService _notificationService;
        private readonly IGeneralSettingsService _generalSettingsService;
        private readonly IScrapEventService _scrapEventService;
        private readonly IUsageCostEventService _usageCostEventService;
        private readonly ObjectCopier _copier;
        private readonly IShopFloorNotificationsClient _shopFloorNotificationsClient;

        /// <summary>
        /// The factory is not invoked when the service is constructed; the client is created the
        /// first time MasterDataClient is read.
        /// </summary>
        private readonly Lazy<IMasterDataClient> _masterDataClientLazy;
        /// <summary>
        /// These hold the general settings read by the most recent ScrapItems call. ToSettingsView,
        /// Add and SendNotifications read them, so they are only meaningful while that call is
        /// running.
        /// </summary>
        private string _currency;
        private string _currencyPosition;
        private string _companyName;
        private IMasterDataClient MasterDataClient => _masterDataClientLazy.Value;

        public AdministrationScrapService(
            IItemDeviceAssignmentService deviceAssignmentService,
            ISerializedItemInstanceService serializedItemInstanceService,
            IScrapEventService scrapEventService,
            IUsageCostEventService usageCostEventService,
            IItemNotificationService notificationService,
            IGeneralSettingsService generalSettings,
            IStockSettingService stockSettings,
            IItemTranslationRepository itemTranslationRepository,
            IShopFloorNotificationsClient shopFloorNotificationsClient,
            IPickRepository pickRepository,
            IReturnedQuantityRepository returnedQuantityRepository,
            IDeviceRepository deviceRepository,
            IItemRepository itemRepository,
            ICustomFieldService customFieldService,
            IMasterDataClientFactory masterDataClientFactory,
            ObjectCopier copier)
        {
            _serializedItemInstanceService = serializedItemInstanceService;
            _deviceAssignmentService = deviceAssignmentService;
            _notificationService = notificationService;
            _scrapEventService = scrapEventService;
            _itemTranslationRepository = itemTranslationRepository;
            _usageCostEventService = usageCostEventService;
            _generalSettingsService = generalSettings;
            _pickRepository = pickRepository;
            _returnedQuantityRepository = returnedQuantityRepository;
            _deviceRepository = deviceRepository;
            _itemRepository = itemRepository;
            _customFieldService = customFieldService;
            _shopFloorNotificationsClient = shopFloorNotificationsClient;
            _masterDataClientLazy = new Lazy<IMasterDataClient>(() => masterDataClientFactory.Create());
            _copier = copier;
        }

        /// <summary>
        /// Returns the input array as given. Every scrap's PickId must match an existing pick, and
        /// the single reason is applied to all scraps.
        /// </summary>
        public IEnumerable<Scrap> ScrapItems(Scrap[] scraps, string reason)
        {
            // Distinct keeps the pick query short, but duplicate entries in scraps still produce
            // one scrap record each.
            var pickIds = scraps.Select(x => x.PickId).Distinct().ToArray();
            var locale = System.Threading.Thread.CurrentPrincipal.GetLocale();

            var generalSettings = _generalSettingsService.GetGeneralSettingGroup();
            _currency = generalSettings.GeneralSettings.Currency;
            _currencyPosition = generalSettings.GeneralSettings.CurrencyPosition;
            _companyName = generalSettings.GeneralSettings.CompanyName;

            // All referenced picks are loaded in one query and then matched in memory inside the
            // loop below.
            var picks = _pickRepository.Get().Where(x => pickIds.Contains(x.Id)).ToArray();
            var itemIds = picks.Select(x => x.ItemId).Distinct().ToArray();

            var translations = GetTranslations(itemIds, locale);
            // The async master-data calls are blocked on with Result. Vendors and manufacturers
            // are keyed by Id, so a duplicate Id from master data makes ToDictionary throw.
            // Currencies are later looked up by vendor id in ToVendorSettings.
            var currencies = MasterDataClient.GetVendorCurrenciesAsync().Result;
            var vendors = MasterDataClient.GetVendorsAsync().Result.ToDictionary(x => x.Id);
            var manufacturers = MasterDataClient.GetManufacturersAsync().Result.ToDictionary(x => x.Id);
            var fields = _customFieldService.GetItemCustomFieldViews();
            // Despite its name, this list collects the built scrap records. Both SyncDevices and
            // SendNotifications read it.
            var devices = new List<Eldatix.TorvaNia.Stock.DailyUse.Scrap>();
            foreach (var scrap in scraps)
            {
                // First throws InvalidOperationException when no loaded pick has this id.
                var pick = picks.First(x => x.Id == scrap.PickId);
                var @in = new Eldatix.TorvaNia.Stock.DailyUse.Scrap
                {
                    PickId = pick.Id,
                    ItemId = pick.ItemId,
                    DeviceId = pick.DeviceId,
                    Quantity = scrap.Quantity,
                    Reason = reason,
                    SerialNumber = pick.SerialNumber,
                    StockLocationId = pick.StockLocationId,
                    TypeOfReturn = "Scrap",
                    UserName = System.Threading.Thread.CurrentPrincipal.GetUserName(),
                    UserGroupName = System.Threading.Thread.CurrentPrincipal.GetRole(),
                    CostAllocationPath = new[] { pick }.GroupBy(x => x.CostAllocations.GetKey()).CreateCostAllocationsPaths()?.FirstOrDefault()
                };

                // Without a cost-allocation path, CostAllocations stays null.
                @in.CostAllocations = @in.CostAllocationPath?.TransformToStructure<ReturnCostAllocation>();

                // A new context is built for each scrap, but it wraps the same collections that
                // were fetched once above.
                var context = new DataContext
                {
                    Currencies = currencies,
                    Vendors = vendors,
                    Manufacturers = manufacturers,
                    CustomFields = fields,
                    Translations = translations
                };
                // Add fills in the Id and Version on @in before the record is collected for
                // syncing and notifications.
                Add(@in, pick, context);
                devices.Add(@in);
            }

            // Syncing and notifying run only after every scrap has gone through Add, so an
            // exception in Add skips both steps.
            SyncDevices(devices);
            SendNotifications(devices);

            return scraps;
        }

        /// <summary>
        /// Calls the shop-floor client once for each distinct device id among the scraps.
        /// </summary>
        private void SyncDevices(IEnumerable<Eldatix.TorvaNia.Stock.DailyUse.Scrap> scraps)
        {
            var deviceIds = scraps.Select(x => x.DeviceId).Distinct().ToArray();

            foreach (var deviceId in deviceIds)
            {
                _shopFloorNotificationsClient.ForceSynchronizationAsync(deviceId);
            }
        }

        private void SendNotifications(IEnumerable<Eldatix.TorvaNia.Stock.DailyUse.Scrap> scraps)
        {
            // Groups by item and device and sums the quantities. For example, two scraps of item A
            // on device D with quantities 2 and 3 send one notification for quantity 5.
            foreach (var itemInstance in scraps.GroupBy(x => new { x.ItemId, x.DeviceId }))
            {
                _notificationService.SendEmailItemNotification(itemInstance.Key.ItemId, itemInstance.Key.DeviceId, itemInstance.Sum(x => x.Quantity), null,
                    "Scrap", System.Threading.Thread.CurrentPrincipal.GetUserName(), _companyName);
            }
        }

        /// <summary>
        /// Persists one scrap. It resolves the item-device assignment, then for each record
        /// produced by the serial-number split it writes events, updates the serialized instance
        /// and records the returned quantity against the pick.
        /// </summary>
        private void Add(Eldatix.TorvaNia.Stock.DailyUse.Scrap scrap, Eldatix.TorvaNia.Stock.DailyUse.Pick pick, DataContext context)
        {
            // Each scrap gets a fresh GUID string id and starts at version 1.
            scrap.Id = Guid.NewGuid().ToString();
            scrap.Version = 1;

            // SingleOrDefault throws when more than one assignment exists for the same device and
            // item.
            var assignment = _deviceAssignmentService.Get()
                        .SingleOrDefault(assignment => assignment.DeviceId == scrap.DeviceId && assignment.ItemId == scrap.ItemId);

            // With no stored assignment, a transient one is built from the item and device
            // repositories and is never saved. Its quantity limits and flags keep their default
            // values.
            if (assignment == null)
            {
                assignment = new ItemDeviceAssignment
                {
                    ItemId = scrap.ItemId,
                    Item = _itemRepository.Get(scrap.ItemId),
                    DeviceId = scrap.DeviceId,
                    Device = _deviceRepository.Get(scrap.DeviceId)
                };
            }

            var deviceAssignment = ToDeviceAssignmentView(assignment, context);
            var settings = ToSettingsView();

            // Each record yielded by the split is handled as its own scrap event, usage cost and
            // returned quantity. The split uses _copier to produce them.
            foreach (var cloned in scrap.SplitAndCloneBySerialNumbersIfAny(_copier))
            {
                cloned.UpdateCostAllocations();

                // Vendor settings are resolved only when the item has a vendor id; otherwise the
                // event gets null.
                var vendorSettings = assignment.Item.VendorItem?.VendorId != null
                    ? ToVendorSettings(assignment.Item.VendorItem.VendorId, context)
                    : null;

                var scrapEvent = new ScrapEvent().FillEvent(cloned, EventType.Scrap, deviceAssignment, null, null, vendorSettings, settings, context.CustomFields, null)
                .FillCostAllocations(cloned.CostAllocations);
                // The reason comes from the original scrap, which every cloned record shares.
                scrapEvent.Reason = scrap.Reason;

                // Only serialized records touch an instance. Single requires exactly one instance
                // with this item and serial number and no stock location, and it throws on zero or
                // several matches.
                if (!string.IsNullOrEmpty(cloned.SerialNumber))
                {
                    var instance = _serializedItemInstanceService.Get()
                        .Single(x => x.ItemId == cloned.ItemId && x.StockLocationId == null && x.SerialNumber == cloned.SerialNumber);
                    instance.InstanceStatus = SerializedInstanceStatus.Scrapped;
                    _serializedItemInstanceService.Update(instance, instance.Id);
                }

                var serviceVendorSettings = assignment.Item.ServiceCalibration?.ServiceVendorId != null
                    ? ToVendorSettings(assignment.Item.ServiceCalibration.ServiceVendorId, context)
                    : null;

                // The original scrap's CreatedOn is reused when it is set; otherwise the current
                // UTC time is used.
                cloned.CreatedOn = scrap.CreatedOn ?? DateTimeOffset.UtcNow;

                // Receives the pick, which the helper may change, and may return null when no
                // usage-cost event is required. The pick is saved further down.
                var usageCost = cloned.UpdatePickAndCreateUsageCostEventIfRequired(
                    pick,
                    null,
                    deviceAssignment,
                    null,
                    settings,
                    vendorSettings,
                    serviceVendorSettings,
                    context.CustomFields,
                    null,
                    true);

                if (scrapEvent != null)
                {
                    // The scrap event's total price is the usage cost, or 0 when no usage-cost
                    // event was created.
                    scrapEvent.TotalPrice = usageCost?.UsageCost ?? 0;
                    scrapEvent.Currency = _currency;
                    scrapEvent.CurrencyPosition = _currencyPosition;
                    scrapEvent.LotNumber = pick.LotNumber;
                    scrapEvent.Update(deviceAssignment.Item, serviceVendorSettings);
                    _scrapEventService.Insert(scrapEvent);
                }

                if (usageCost != null)
                {
                    _usageCostEventService.Insert(usageCost);
                }

                // One returned-quantity row is added per cloned record, carrying that record's
                // quantity for the pick's device.
                _returnedQuantityRepository.Add(new ReturnedQuantity
                {
                    DeviceId = pick.DeviceId,
                    Quantity = cloned.Quantity,
                    PickId = pick.Id
                });

                // Runs on every pass so that changes made by the usage-cost helper are saved.
                _pickRepository.Update(pick, pick.Id);
            }
        }

        /// <summary>
        /// Besides building the view, this method overwrites the item's vendor and manufacturer
        /// names and external ids in place whenever their ids are found in the context. It requires
        /// a non-null Item, because ExternalId and Units are read without null checks.
        /// </summary>
        private ItemDeviceAssignmentView ToDeviceAssignmentView(
            ItemDeviceAssignment deviceAssignment, DataContext context)
        {
            var locale = System.Threading.Thread.CurrentPrincipal.GetLocale();

            if (!string.IsNullOrEmpty(deviceAssignment.Item?.VendorItem?.VendorId) &&
                context.Vendors.TryGetValue(deviceAssignment.Item.VendorItem.VendorId, out var vendor))
            {
                deviceAssignment.Item.VendorItem.VendorExternalId = vendor.VendorId;
                deviceAssignment.Item.VendorItem.VendorName = vendor.Name;
            }

            if (!string.IsNullOrEmpty(deviceAssignment.Item?.ManufacturerItem?.ManufacturerId) &&
                context.Manufacturers.TryGetValue(deviceAssignment.Item.ManufacturerItem.ManufacturerId, out var manufacturer))
            {
                deviceAssignment.Item.ManufacturerItem.ManufacturerExternalId = manufacturer.ManufacturerId;
                deviceAssignment.Item.ManufacturerItem.ManufacturerName = manufacturer.Name;
            }

            return new ItemDeviceAssignmentView
            {
                Device = deviceAssignment.Device,
                DeviceId = deviceAssignment.DeviceId,
                Id = deviceAssignment.Id,
                Item = deviceAssignment.Item,
                ItemId = deviceAssignment.ItemId,
                ItemExternalId = deviceAssignment.Item.ExternalId,
                BarCode = deviceAssignment.Item.VendorItem?.BarCode,
                OrderCode = deviceAssignment.Item.VendorItem?.OrderCode,
                MaxQuantity = deviceAssignment.MaxQuantity,
                MinQuantity = deviceAssignment.MinQuantity,
                IsConsignment = deviceAssignment.IsConsignment,
                OrderDirectlyToSatellite = deviceAssignment.OrderDirectlyToSatellite,
                Description = context.Translations[(deviceAssignment.ItemId, locale)]?.FirstOrDefault() ??
                              context.Translations[(deviceAssignment.ItemId, "Default")]?.FirstOrDefault(),
                OrderPoint = deviceAssignment.OrderPoint,
                UnitOfMeasure = deviceAssignment.Item.Units.DispenseUnit,
                Version = deviceAssignment.Version,
                ServiceAddonInformation = deviceAssignment.ServiceAddonInformation
            };
        }

        /// <summary>
        /// An unknown vendor or currency gives null fields and false flags instead of throwing.
        /// CurrencyPosition is Suffix only when the currency's position string equals "Suffix"
        /// ignoring case; any other value, including null, gives Prefix.
        /// </summary>
        private CommandVendorSettings ToVendorSettings(string vendorId, DataContext context)
        {
            context.Vendors.TryGetValue(vendorId, out var vendor);
            context.Currencies.TryGetValue(vendorId, out var currency);

            return new CommandVendorSettings
            {
                Id = vendor?.Id,
                VendorId = vendor?.VendorId,
                Name = vendor?.Name,
                AllowOverstockOfNonQuotedItems = vendor?.AllowOverstockOfNonQuotedItems ?? false,
                IsRestockWithoutOrderAllowed = vendor?.AllowRestockWithoutOrder ?? false,
                Currency = currency?.Name,
                CurrencyPosition = string.Equals(currency?.Position, CurrencyPosition.Suffix.ToString(), StringComparison.OrdinalIgnoreCase)
                    ? CurrencyPosition.Suffix
                    : CurrencyPosition.Prefix,
                CurrencyRationFrom = currency?.RatioFrom,
                CurrencyRationTo = currency?.RatioTo
            };
        }

        /// <summary>
        /// Built from the currency fields that ScrapItems set.
        /// </summary>
        private SettingsView ToSettingsView()
        {
            return new SettingsView
            {
                Currency = _currency,
                CurrencyPosition = _currencyPosition
            };
        }

        /// <summary>
        /// Loads translations for the requested locale and for "Default", but only for items in one
        /// of the listed working-data statuses.
        /// </summary>
        private ILookup<(string ItemId, string CultureCode), string> GetTranslations(string[] itemIds, string locale)
        {
            var query = _itemTranslationRepository.Get().AsNoTracking()
                .Where(t => t.TranslationEntry.CultureCode == locale || t.TranslationEntry.CultureCode == "Default")
                .Where(t => t.Item.Status == WorkingDataStatus.Active || t.Item.Status == WorkingDataStatus.Changed || t.Item.Status == WorkingDataStatus.ToBeRemoved || t.Item.Status == WorkingDataStatus.ToBeRestored || t.Item.Status == WorkingDataStatus.VendorRemoved);

            // The id filter is applied only for fewer than 1000 ids. With 1000 or more ids, or a
            // null array, translations for all matching items are loaded; since the lookup is
            // keyed by item id, the extra entries are never read.
            if (itemIds?.Length < 1000)
            {
                query = query.Where(t => itemIds.Contains(t.ItemId));
            }

            // After the projection, AsEnumerable makes the tuple keys get built in memory. Several
            // translations under one key are all kept, and callers take the first.
            return query.Select(t => new { t.ItemId, t.TranslationEntry.CultureCode, t.TranslationEntry.Translation })
                .AsEnumerable()
                .ToLookup(t => (t.ItemId, t.CultureCode), t => t.Translation);
        }

        /// <summary>
        /// Holds the reference data shared by Add and its helpers for one ScrapItems call. It is
        /// never stored beyond that call.
        /// </summary>
        private class DataContext
        {
            public ILookup<(string ItemId, string CultureCode), string> Translations { get; set; }

            public IReadOnlyDictionary<string, CurrencyProxy> Currencies { get; set; }

            public IReadOnlyDictionary<string, VendorProxy> Vendors { get; set; }

            public IReadOnlyDictionary<string, ManufacturerProxy> Manufacturers { get; set; }

            public IReadOnlyDictionary<string, CustomFieldView> CustomFields { get; set; }
        }
    }
}
