/*
 * Builds client-facing inventory rows for InventoryTransformationService by flattening a query of
 * nested tuples. Each tuple pairs an inventory assignment with its item location assignment, item,
 * stock location and custom field values, plus a service code and a serialized flag. The caller
 * also passes prebuilt translation and serial-number lookups and a locale. The projection reads
 * those lookups for each row instead of querying again. Each output row is built from exactly one
 * tuple, so the row count and order follow the source query.
 */
using Eldatix.TorvaNia.Security;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Contracts.Administration;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public sealed partial class InventoryTransformationService : IInventoryTransformationService
    {
        /// <summary>
        /// ToArray runs the query once, so the rest of the projection, including lookup access and
        /// string building, happens in memory. A missing lookup key yields an empty sequence:
        /// ItemDescription tries the locale, then "Default", and is null if neither exists.
        /// SerialNumbers is filled only for serialized items and is null otherwise. Null custom
        /// field values become an empty list, and a null StandardCost becomes zero. StockLocation
        /// joins names with dashes: device "D1", module "M2" and location "L3" give "D1-M2-L3", and
        /// without a module they give "D1-L3". IsModifiedSinceLastInventory is true unless the last
        /// change reason was an issue transaction.
        /// </summary>
        private IEnumerable<ClientInventoryItem> Transform(IQueryable<((InventoryItemAssignment inventoryAssignment, (ItemLocationAssignment locationAssignment, Item item, StockLocation location) locationAssignment, IEnumerable<CustomFieldValueView> customFieldValues) inventoryAssignment, string serviceCode, bool isSerialized)> intermediate,
            ILookup<(string ItemId, string cultureCode), string> translations,
            ILookup<string, string> serialNumbersLookup,
            string locale) =>
                            intermediate.ToArray().Select(channelResult => new ClientInventoryItem
                            {
                                //inventory
                                Id = channelResult.inventoryAssignment.inventoryAssignment.Id,
                                Version = channelResult.inventoryAssignment.inventoryAssignment.Version,
                                ExpectedQuantity = channelResult.inventoryAssignment.inventoryAssignment.Inventory.ExpectedQuantity,

                                //item 
                                ItemId = channelResult.inventoryAssignment.locationAssignment.locationAssignment.ItemId,
                                ItemExternalId = channelResult.inventoryAssignment.locationAssignment.item.ExternalId,
                                ItemName = channelResult.inventoryAssignment.locationAssignment.item.Name,
                                ItemDescription = translations[(channelResult.inventoryAssignment.locationAssignment.locationAssignment
                                                        .ItemId, locale)]?.FirstOrDefault() ?? translations[(channelResult
                                                    .inventoryAssignment.locationAssignment.locationAssignment.ItemId, "Default")]?.FirstOrDefault(),
                                ItemType = channelResult.inventoryAssignment.locationAssignment.item.Type,
                                OrderCode = channelResult.inventoryAssignment.locationAssignment.item.OrderCode,
                                ServiceCode = channelResult.serviceCode,
                                BarCode = channelResult.inventoryAssignment.locationAssignment.item.BarCode,
                                PackageQuantity = channelResult.inventoryAssignment.locationAssignment.item.PackageQuantity,
                                CategoryId = channelResult.inventoryAssignment.locationAssignment.item.CategoryId,
                                VendorId = channelResult.inventoryAssignment.locationAssignment.item.VendorId,
                                ManufacturerId = channelResult.inventoryAssignment.locationAssignment.item.ManufacturerId,
                                CustomFieldValues = new List<CustomFieldValueView>(channelResult.inventoryAssignment.customFieldValues ?? 
                                                                            System.Array.Empty<CustomFieldValueView>()),
                                IsSerialized = channelResult.isSerialized,
                                SerialNumbers = channelResult.isSerialized ? serialNumbersLookup[
                                            channelResult.inventoryAssignment.locationAssignment.locationAssignment.ItemId]?.ToArray() : null,
                                StandardCost = channelResult.inventoryAssignment.locationAssignment.item.StandardCost ?? decimal.Zero,

                                //location
                                LastInventory = channelResult.inventoryAssignment.locationAssignment.locationAssignment.LastInventory,
                                StockLocationRule = channelResult.inventoryAssignment.locationAssignment.locationAssignment.Rule,
                                Stock = channelResult.inventoryAssignment.locationAssignment.location.StockName,
                                Device = channelResult.inventoryAssignment.locationAssignment.location.DeviceName,
                                StockLocation = channelResult.inventoryAssignment.locationAssignment.location.StorageDeviceName
                                    + (channelResult.inventoryAssignment.locationAssignment.location.StorageModuleName != null ? "-" 
                                        + channelResult.inventoryAssignment.locationAssignment.location.StorageModuleName : "")
                                    + "-" + channelResult.inventoryAssignment.locationAssignment.location.Name,  
                                StockLocationId = channelResult.inventoryAssignment.locationAssignment.location.Id,
                                StorageDevice = channelResult.inventoryAssignment.locationAssignment.location.StorageDeviceName,

                                //inventory + location
                                RealQuantity = channelResult.inventoryAssignment.inventoryAssignment.RealQuantity,
                                UnitOfMeasure = channelResult.inventoryAssignment.locationAssignment.item.DispenseUnit,
                                Reason = channelResult.inventoryAssignment.inventoryAssignment.Reason,
                                HasLotNumbersTracking = channelResult.inventoryAssignment.locationAssignment.item.HasLotNumbersTracking,
                                IsModifiedSinceLastInventory = channelResult.inventoryAssignment.locationAssignment.locationAssignment.ChangeReason
                                != ChangeReason.IssueTransaction,
                            });
        }
}
