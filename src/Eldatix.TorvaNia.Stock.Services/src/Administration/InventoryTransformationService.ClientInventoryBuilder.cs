/*
 * Builds one ClientInventory view from a group of inventory records, using lookups held in fields
 * of the enclosing builder: assignments, items, custom fields, service codes, locations, serial
 * numbers and translations. Each inventory in the group is joined to its location assignment and
 * filtered through IsIncluded. Each pair that is kept is then flattened with item and location
 * data into a ClientInventoryItem. The builder's key, summary flag and locale are read as they
 * stand when BuildClientInventory runs.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public sealed partial class InventoryTransformationService : IInventoryTransformationService
    {
        private sealed partial class ClientInventoryBuilder
        {
            /// <summary>
            /// The group gives the records for one client inventory, and the header takes its Id
            /// from the builder's key, not from the group key.
            /// </summary>
            internal ClientInventory BuildClientInventory(IGrouping<string, Inventory> groups)
            {
                // Every inventory built here starts at Version 1.
                ClientInventory clientInventory = new ClientInventory();
                clientInventory.Id = key;
                clientInventory.Version = 1;
                // The device comes from the first record only; a LINQ grouping always has at least
                // one element, so First does not throw here.
                clientInventory.DeviceId = groups.First().Device?.Id;
                // This is true when any record in the builder's inventories field, not just this
                // group, sits on a device with at least one OpenStorage storage device.
                clientInventory.IsOpenStorageDevice = inventories.Any((Inventory i) => i.Device.StorageDevices.Any((StorageDevice sd) => sd.DeviceType == StorageDeviceType.OpenStorage));
                // The group join followed by "from" acts as an inner join: an inventory with no
                // matching assignment produces no item, and one that matches several assignments
                // produces several. serialNoCount counts serial entries whose second value is not
                // blank, and is 0 when the lookup yields null.
                clientInventory.InventoryItems = (from inventory in groups
                                                  join itemLocationAssignment in assignmentsArray on inventory.ItemLocationAssignmentId equals itemLocationAssignment.Id into locationAssignments
                                                  from locationAssignment in locationAssignments
                                                  where IsIncluded(inventory, locationAssignment)
                                                  let item = itemsLookup[locationAssignment.ItemId]
                                                  let customFieldValues = itemCustomFields[item.Id]
                                                  let serviceCode = servicedItems[item.Id]?.FirstOrDefault()
                                                  let location = locationsLookup[locationAssignment.LocationId]
                                                  let serialNoCount = serialNumbersLookup[locationAssignment.ItemId]?.Where(x => !string.IsNullOrWhiteSpace(x.Item2)).Count() ?? 0
                                                  select new ClientInventoryItem
                                                  {
                                                      // In summary mode ExpectedQuantity is the stored
                                                      // value; otherwise it is the assignment quantity
                                                      // plus the serial count, so a quantity of 3 with two
                                                      // non-blank serial entries gives 5. The description
                                                      // uses the requested locale first, then "Default".
                                                      // StockLocation joins names with hyphens: device
                                                      // "A", module "M1", location "L2" gives "A-M1-L2",
                                                      // and a null module gives "A-L2". ToArray runs the
                                                      // query now, so the lookups are read during this
                                                      // call.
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
                                                      CustomFieldValues = new List<CustomFieldValueView>(customFieldValues ?? System.Array.Empty<CustomFieldValueView>()),
                                                      SerialNumbers = serialNumbersLookup[locationAssignment.ItemId]?.Select(x => x.Item1).ToArray(),
                                                      IsSerialized = item.IsSerialized,
                                                      StandardCost = item.StandardCost ?? decimal.Zero,
                                                      LastInventory = locationAssignment.LastInventory,
                                                      StockLocationRule = locationAssignment.Rule,
                                                      Stock = location.StockName,
                                                      Device = location.DeviceName,
                                                      StockLocation = location.StorageDeviceName + ((location.StorageModuleName != null) ? ("-" + location.StorageModuleName) : "") + "-" + location.Name,
                                                      StockLocationId = location.Id,
                                                      StorageDevice = location.StorageDeviceName,
                                                      RealQuantity = inventory.InventoryItemAssignment?.RealQuantity,
                                                      UnitOfMeasure = item.DispenseUnit,
                                                      Reason = inventory.InventoryItemAssignment?.Reason,
                                                      HasLotNumbersTracking = item.HasLotNumbersTracking,
                                                      LotNumber = locationAssignment.LotNumber,
                                                      IsModifiedSinceLastInventory = locationAssignment.ChangeReason != ChangeReason.Inventory
                                                  }).ToArray();
                // The returned inventory holds an items array that has already been built, not a
                // deferred query.
                return clientInventory;
            }
        }
    }
}
