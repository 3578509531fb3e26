/*
 * Supplies the administration-side item details that the inherited ItemNotificationService needs,
 * such as the display name, units and the item-device assignment for an item and device pair. The
 * display name is built from the identification field chosen in the stock administration settings.
 * The translated item name is appended in brackets when it exists. Manufacturer and vendor names
 * come from the master-data client. That client is created lazily, so the factory runs only when
 * one of those two identification fields is configured and the item has the matching id.
 */
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Infrastructure.Emails;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Tasks.Contracts;
using System;
using System.Linq;
using Eldatix.TorvaNia.MasterData.Client;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public sealed class AdministrationItemNotificationService : ItemNotificationService
    {
        private readonly IStockSettingService _stockSettingsService;
        private readonly IItemDeviceAssignmentRepository _itemDeviceAssignmentRepository;

        private readonly Lazy<IMasterDataClient> _masterDataClientLazy;
        private IMasterDataClient MasterDataClient => _masterDataClientLazy.Value;

        public AdministrationItemNotificationService(IItemNotificationRepository repository, IItemRepository itemRepository, IDeviceRepository deviceRepository, IItemDeviceAssignmentRepository itemDeviceAssignmentRepository, ObjectCopier copier, IEmailHandler emailHandler, IStockSettingService stockSettingsService, IMasterDataClientFactory masterDataClientFactory) : base(repository, itemRepository, deviceRepository, copier, emailHandler)
        {
            _stockSettingsService = stockSettingsService;
            _itemDeviceAssignmentRepository = itemDeviceAssignmentRepository;
            // Lazy delays masterDataClientFactory.Create until the first manufacturer or vendor
            // lookup. With the default thread-safety mode it creates the client at most once.
            _masterDataClientLazy = new Lazy<IMasterDataClient>(masterDataClientFactory.Create);
        }

        protected override bool IsSFIApplication => false;

        protected override ItemData GetItemData(string itemId)
        {
            var item = ItemRepository.Get(itemId);

            var userLocale = System.Threading.Thread.CurrentPrincipal.GetLocale();
            // Uses the translation in the caller's locale and falls back to the "Default" culture.
            // The result is null when neither exists or the item has no translations.
            var itemName = item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == userLocale)?.TranslationEntry.Translation
                           ?? item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == "Default")?.TranslationEntry.Translation;

             var stockAdministrationIdentifcation1Id = _stockSettingsService.GetStockAdministrationSettingGroup().StockSettings.AdministrationItemIdentificationField1;

            string itemDetail = string.Empty, itemIdentifierDisplayName;

            // If parsing fails, the out variable holds the enum's default value, and the suffix
            // check below still reads it.
            if (Enum.TryParse(stockAdministrationIdentifcation1Id, out AdministrationItemIdentification administrationItemIdentification))
            {
                string itemManufacturerName = string.Empty, itemVendorName = string.Empty;

                if (administrationItemIdentification == AdministrationItemIdentification.ManufacturerPartNumber)
                {
                    // Blocks on the async call with Result. A missing manufacturer gives a null
                    // name, and the lookup is skipped when the item has no manufacturer id.
                    if (!string.IsNullOrEmpty(item.ManufacturerItem?.ManufacturerId))
                        itemManufacturerName = MasterDataClient.GetManufacturerAsync(item.ManufacturerItem.ManufacturerId).Result?.Name;
                }

                if (administrationItemIdentification == AdministrationItemIdentification.VendorPartNumber)
                {
                    // Same as the manufacturer lookup, passing null as the second argument.
                    if (!string.IsNullOrEmpty(item.VendorItem?.VendorId))
                        itemVendorName = MasterDataClient.GetVendorAsync(item.VendorItem.VendorId, null).Result?.Name;
                }

                // The ManufacturerPartNumber and VendorPartNumber cases show the manufacturer or
                // vendor name fetched above. Any unlisted value falls to an empty detail.
                switch (administrationItemIdentification)
                {
                    case AdministrationItemIdentification.ExternalId:
                        itemDetail = item.ExternalId;
                        break;
                    case AdministrationItemIdentification.Name:
                        itemDetail = item.Name;
                        break;
                    case AdministrationItemIdentification.Description:
                        itemDetail = itemName;
                        break;
                    case AdministrationItemIdentification.Type:
                        itemDetail = item.Type.ToString();
                        break;
                    case AdministrationItemIdentification.ManufacturerPartNumber:
                        itemDetail = itemManufacturerName;
                        break;
                    case AdministrationItemIdentification.VendorPartNumber:
                        itemDetail = itemVendorName;
                        break;
                    case AdministrationItemIdentification.PackageQuantity:
                        itemDetail = item.PackageQuantity?.ToString();
                        break;
                    case AdministrationItemIdentification.ItemCategory:
                        itemDetail = item.Category?.Name;
                        break;
                     default:
                         itemDetail = string.Empty;
                        break;
                }
            }
            else
            {
                // Settings that are not an enum name or number are resolved by the item's
                // GetIdentificationValue extension.
                itemDetail = item.GetIdentificationValue(stockAdministrationIdentifcation1Id);
            }
            // For example, detail "A-100" and name "Bolt" give "A-100 (Bolt)". With Description
            // the detail already is the name, so no suffix is added, and a blank name leaves the
            // detail alone.
            itemIdentifierDisplayName = itemDetail + ((string.IsNullOrWhiteSpace(itemName) || administrationItemIdentification == AdministrationItemIdentification.Description) ? string.Empty : (" (" + itemName + ")"));

            return new ItemData
            {
                ItemDisplayName = itemIdentifierDisplayName,
                Units = item.Units
            };
        }

        protected override ItemDeviceAssignment GetItemDeviceAssignment(string itemId, string deviceId)
        {
            // Returns null when the item has no assignment to this device and throws if the pair
            // appears more than once.
            return _itemDeviceAssignmentRepository.Get().SingleOrDefault(x => x.ItemId == itemId && x.DeviceId == deviceId);
        }
    }
}
