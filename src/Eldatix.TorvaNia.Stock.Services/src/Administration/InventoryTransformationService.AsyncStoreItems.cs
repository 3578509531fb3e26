/*
 * Builds the inventory-count rows for a client by joining selected inventory records with their
 * item location assignments, then filling each row from the item, location, custom field, service,
 * serial number and translation stores. The inventories are picked by explicit ids, by summary id,
 * or else all are taken. Their item and location ids then narrow the item, location, custom field,
 * serial number and translation queries. Keyed dictionaries and lookups are built before the final
 * join so each row reads its item and location data by id, and the result is materialized as a
 * list.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Lookups;

#endregion

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public sealed partial class InventoryTransformationService : IInventoryTransformationService
    {
        /// <summary>
        /// Returns one row per inventory record and matching location assignment; the query's
        /// Summary flag decides both which rows are kept and where ExpectedQuantity comes from.
        /// </summary>
        public async Task<IEnumerable<ClientInventoryItem>> GetItemTransformationAssignments(ClientInventoryQuery clientInventoryQuery)
        {
            var locale = clientInventoryQuery.Locale;
            var summary = clientInventoryQuery.Summary;

            // Explicit inventory ids take precedence; a non-empty summary id is used only when no
            // ids are given, and with neither every inventory record is returned.
            var inventories = clientInventoryQuery.InventoryIds?.Any() == true
                ? await inventoryStore.Get(clientInventoryQuery.InventoryIds)
                : clientInventoryQuery.SummaryId?.Any() == true
                    ? from inventory in inventoryStore.Items
                      where inventory.SummaryId == clientInventoryQuery.SummaryId
                      select inventory
                    : inventoryStore.Items;

            // The hash set drops duplicate item ids (several inventories can share an item) and
            // serves the Contains filter in the item, custom field, serial number and translation
            // queries.
            var itemIds = inventories.Select(s => s.ItemId).ToHashSet();
            var items = from item in itemStore.Items
                        where itemIds.Contains(item.Id)
                        select item;

            var locationIds = inventories.Select(s => s.StockLocationId).ToHashSet();
            var locations = from location in locationStore.Items
                            where locationIds.Contains(location.Id)
                            select location;


            // ILookup indexers yield an empty sequence for a missing key, so items without custom
            // fields produce an empty list rather than an error.
            ILookup<string, CustomFieldValueView> itemCustomFields = GetItemCustomFields(itemIds);

            var services = from service in serviceStore.Items
                           where clientInventoryQuery.DeviceConfigurationId == service.DeviceConfigurationId
                           select service;

            // An item may have several service codes for this device configuration; the join later
            // takes only the first, or null when there is none.
            ILookup<string, string> servicedItems = services.ToLookup(s => s.ItemId, s => s.ServiceCode);

            // ToDictionary throws on a duplicate item id, and the indexer used in the join throws
            // if an assignment's item was not loaded here, so every joined item id must exist in
            // the item store.
            var itemsLookup = items.ToDictionary(i => i.Id, i => new
            {
                Id = i.Id,
                ExternalId = i.ExternalId,
                Name = i.Name,
                Type = i.Type,
                OrderCode = i.OrderCode,
                BarCode = i.BarCode,
                VendorId = i.VendorId,
                CategoryId = i.CategoryId,
                ManufacturerId = i.ManufacturerId,
                PackageQuantity = i.PackageQuantity,
                IsSerialized = i.IsSerialized,
                HasLotNumbersTracking = i.HasLotNumbersTracking,
                StandardCost = i.StandardCost,
                DispenseUnit = i.DispenseUnit,
                IsLocallyProduced = i.IsLocallyProduced
            });


            // Flattens the location's navigation chain into names; a storage location without a
            // module yields a null module name, which is later left out of the location label.
            var locationsLookup = locations.ToDictionary(l => l.Id, l => new
            {
                StockName = l.License.Name,
                DeviceName = l.Device.Name,
                StorageDeviceName = l.StorageLocation.Device.Name,
                StorageModuleName = l.StorageLocation.Module == null ? null : l.StorageLocation.Module.Name,
                Name = l.Name,
                Id = l.Id
            });


            // Each serial number is keyed by item and carries its location, so counts can be taken
            // per location in the join.
            ILookup<string, (string SerialNumber, string LocationId)> serialNumbersLookup = await GetSerialNumbers(itemIds);
            var itemTranslations = from translation in translationStore.Items
                                   where itemIds.Contains(translation.ItemId)
                                   select translation;

            // The anonymous-type key compares by value, so lookups built with a fresh ItemId and
            // Locale pair find the stored descriptions.
            var translations = itemTranslations.ToLookup(s => new { s.ItemId, s.Locale }, x => x.Description);

            // The group join followed by from acts as an inner join: an inventory with no
            // assignment for its item and location gives no row, and several matching assignments
            // (for example per lot) give several rows. Outside summary mode, rows that already
            // have a real quantity are excluded.
            var inventoryItems = from inventory in inventories
                                 join itemLocationAssignment in itemLocationAssignmentStore.Items on
                                     new { inventory.ItemId, LocationId = inventory.StockLocationId } equals
                                     new
                                     {
                                         itemLocationAssignment.ItemId,
                                         itemLocationAssignment.LocationId
                                     } into locationAssignments
                                 from locationAssignment in locationAssignments
                                 where summary || inventory.InventoryItemAssignment?.RealQuantity == null
                                 let item = itemsLookup[locationAssignment.ItemId]
                                 let customFieldValues = itemCustomFields[item.Id]
                                 let serviceCode = servicedItems[item.Id]?.FirstOrDefault()
                                 let location = locationsLookup[locationAssignment.LocationId]
                                 let serialNoCount = serialNumbersLookup[locationAssignment.ItemId]?.Count(x => x.LocationId == locationAssignment.LocationId) ?? 0
                                 select new Contracts.Views.ClientInventoryItem
                                 {
                                     // Outside summary mode the expected quantity is the
                                     // assignment quantity plus serial numbers at that location,
                                     // e.g. quantity 5 with 2 serial numbers there gives 7. The
                                     // description falls back from the requested locale to
                                     // "Default", and the location label reads device-module-name,
                                     // or device-name without a module.
                                     Id = inventory.Id,
                                     Version = inventory.Version,
                                     ExpectedQuantity = summary ? inventory.ExpectedQuantity : locationAssignment.Quantity + serialNoCount,
                                     ItemId = locationAssignment.ItemId,
                                     ItemExternalId = item.ExternalId,
                                     ItemName = item.Name,
                                     ItemType = item.Type,
                                     ItemDescription = translations[new { ItemId = locationAssignment.ItemId, Locale = locale }]?.FirstOrDefault() ?? translations[new { ItemId = locationAssignment.ItemId, Locale = "Default" }]?.FirstOrDefault(),
                                     OrderCode = item.OrderCode,
                                     ServiceCode = serviceCode,
                                     BarCode = item.BarCode,
                                     PackageQuantity = item.PackageQuantity,
                                     VendorId = item.VendorId,
                                     CategoryId = item.CategoryId,
                                     ManufacturerId = item.ManufacturerId,
                                     CustomFieldValues = new List<CustomFieldValueView>(customFieldValues ?? Array.Empty<CustomFieldValueView>()),
                                     SerialNumbers = serialNumbersLookup[locationAssignment.ItemId]?.Select(x => x.SerialNumber).ToArray(),
                                     IsSerialized = item.IsSerialized,
                                     StandardCost = item.StandardCost ?? 0,
                                     LastInventory = locationAssignment.LastInventory,
                                     StockLocationRule = locationAssignment.Rule,
                                     Stock = location.StockName,
                                     Device = location.DeviceName,
                                     StockLocation = location.StorageDeviceName + (location.StorageModuleName != null ? "-" + location.StorageModuleName : "") + "-" + location.Name,
                                     StockLocationId = location.Id,
                                     StorageDevice = location.StorageDeviceName,
                                     RealQuantity = inventory.InventoryItemAssignment?.RealQuantity,
                                     UnitOfMeasure = item.DispenseUnit,
                                     Reason = inventory.InventoryItemAssignment?.Reason,
                                     HasLotNumbersTracking = item.HasLotNumbersTracking,
                                     LotNumber = locationAssignment.LotNumber,
                                     IsModifiedSinceLastInventory = locationAssignment.ChangeReason != ChangeReason.Inventory,
                                 };

            // Enumerating here runs the deferred join, so missing dictionary keys surface at this
            // call.
            return inventoryItems.ToList();
        }
    }
}
