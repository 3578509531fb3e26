/*
 * Turns grouped stock entries and pick records into view objects, and supplies the keys,
 * quantities and filters used when picked items are returned to storage locations. Both Create
 * overloads fetch descriptions from the same translation lookup: they try the requested locale,
 * then the "Default" entry. They take a missing bar code from itemBarCodes and a missing package
 * quantity as 1. The static helpers group return lines by item, lot and rule, read how much was
 * returned per pick, and pick out locations that can take a return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers;
using Eldatix.TorvaNia.Stock.Services.Extensions;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class DailyUseItemService : IDailyUseItemService, IReadOnlyService<Item>
    {
        /// <summary>
        /// Flattened item data read by the AvailableForPickView Create overload; Units supplies the
        /// dispense unit and feeds the price conversion.
        /// </summary>
        private sealed class AvailableItemInfo
        {
            public string Id { get; set; }
            public string ExternalId { get; set; }
            public string AlternativeItemId { get; set; }
            public string Name { get; set; }
            public ItemType Type { get; set; }
            public bool IsSerialized { get; set; }
            public bool IsAssembly { get; set; }
            public int? PackageQuantity { get; set; }
            public ICollection<ItemCustomFieldValue> CustomFieldValues { get; set; }
            public string CustomField1 { get; set; }
            public string CustomField2 { get; set; }
            public string CustomField3 { get; set; }
            public string OrderCode { get; set; }
            public string BarCode { get; set; }
            public string CategoryId { get; set; }
            public string VendorName { get; set; }
            public string ManufacturerName { get; set; }
            public decimal? PricePerPiece { get; set; }
            public decimal? GrossPricePerPiece { get; set; }
            public QuantityUnits Units { get; set; }
        }

        /// <summary>
        /// One stock record for an item; when records are grouped, a null Quantity counts as zero
        /// and null SerialNumbers as no serials.
        /// </summary>
        private sealed class AvailableStockEntry
        {
            public AvailableItemInfo ItemInfo { get; set; }
            public int? Quantity { get; set; }
            public ICollection<string> SerialNumbers { get; set; }
        }

        /// <summary>
        /// Currency ratios passed to GetPricePerDispenseUnit; when the whole instance is null, both
        /// ratios are passed as null.
        /// </summary>
        private sealed class VendorCurrencySettings
        {
            public decimal? CurrencyRationFrom { get; set; }
            public decimal? CurrencyRationTo { get; set; }
        }

        /// <summary>
        /// Per-item fields come from the single entity, while serial numbers, the serialized and
        /// assembly flags, and the quantities are gathered across every entry in the group.
        /// quantityLimits must hold the group key; with a Dictionary, a missing key throws
        /// KeyNotFoundException.
        /// </summary>
        private AvailableForPickView Create(
            IGrouping<string, AvailableStockEntry> g,
            AvailableStockEntry entity,
            VendorCurrencySettings currentvendorSettings,
            int orderCount,
            Dictionary<string, List<(string InitialItemId, string ItemId, int? Quantity)>> itemAlternatives,
            ILookup<string, string> serviceCodes,
            ILookup<string, string> itemBarCodes,
            IDictionary<string, int> quantityLimits,
            string[] legacyCustomFields,
            ILookup<string, Tuple<string, string>> categories,
            ILookup<(string id, string languageCode), string> translations,
            string locale)
        {
            // An ILookup indexer returns an empty sequence for a missing key, so FirstOrDefault
            // gives null and the "Default" translation is tried next. Quantity is the group sum
            // clamped to the range from zero to the limit: entries 3, null and 5 sum to 8, which
            // becomes 6 under a limit of 6. A negative limit yields 0. AlternativeQuantity is null
            // only when the group has no alternatives entry; otherwise null alternative quantities
            // are skipped in the sum. PricePerPiece falls back to 0, but GrossPricePerPiece stays
            // nullable.
            var result = new AvailableForPickView
            {
                Id = g.Key,
                ItemExternalId = entity.ItemInfo.ExternalId,
                AlternativeItemId = entity.ItemInfo.AlternativeItemId,
                ItemName = entity.ItemInfo.Name,
                Description = translations[(entity.ItemInfo.Id, locale)]?.FirstOrDefault() ?? translations[(entity.ItemInfo.Id, "Default")]?.FirstOrDefault(),
                OrderCode = entity.ItemInfo.OrderCode,
                ServiceCode = serviceCodes?[entity.ItemInfo.Id]?.FirstOrDefault(),
                BarCode = entity.ItemInfo.BarCode ?? itemBarCodes[entity.ItemInfo.Id].FirstOrDefault(),
                PricePerPiece = entity.ItemInfo.PricePerPiece.GetPricePerDispenseUnit(currentvendorSettings?.CurrencyRationFrom, currentvendorSettings?.CurrencyRationTo, entity.ItemInfo.Units) ?? 0,
                GrossPricePerPiece = entity.ItemInfo.GrossPricePerPiece.GetPricePerDispenseUnit(currentvendorSettings?.CurrencyRationFrom, currentvendorSettings?.CurrencyRationTo, entity.ItemInfo.Units),
                SerialNumbers = g.SelectMany(x => x.SerialNumbers ?? Enumerable.Empty<string>()).ToArray(),
                IsSerialized = g.Any(x => x.ItemInfo.IsSerialized),
                IsAssembly = g.Any(x => x.ItemInfo.IsAssembly),
                Quantity = Math.Max(0, Math.Min(g.Sum(x => x.Quantity ?? 0), quantityLimits[g.Key])),
                TotalQuantity = g.Sum(x => x.Quantity ?? 0),
                AlternativeQuantity = itemAlternatives.ContainsKey(g.Key) ? itemAlternatives[g.Key].Sum(x => x.Quantity) : null,

                PackageQuantity = entity.ItemInfo.PackageQuantity ?? 1,
                CustomFieldValues = entity.ItemInfo.CustomFieldValues.ToSFIViews(
                    legacyCustomFields,
                    entity.ItemInfo.CustomField1,
                    entity.ItemInfo.CustomField2,
                    entity.ItemInfo.CustomField3),
                ItemType = entity.ItemInfo.Type,
                OwnCategory = categories[entity.ItemInfo.CategoryId]?.FirstOrDefault()?.Item1,
                OwnCategoryPath = GetCategoryPath(entity.ItemInfo.CategoryId, categories),
                Vendor = entity.ItemInfo.VendorName,
                Manufacturer = entity.ItemInfo.ManufacturerName,

                UnitOfMeasure = entity.ItemInfo.Units.DispenseUnit,
                FrequentlyPickedOrder = orderCount
            };

            return result;
        }

        /// <summary>
        /// Quantity is net of returns, so 5 picked with 2 returned gives 3. DefinitionValue falls
        /// back to the physical value when no definition value is set. DueDate is looked up by item
        /// and serial number; it is null when serializedInstances is null or holds no entry for
        /// that pair.
        /// </summary>
        private PicksForUserView Create(
           (string ItemId, string SerialNumber, int Quantity, int ReturnedQuantity, (string DefinitionValue, string LevelId, string LevelName, string Value)? PhysicalCa) pick,
           (string Id, string ExternalId, string Name, string CategoryName, ItemType Type, ICollection<ItemCustomFieldValue> CustomFieldValues, string CustomField1, string CustomField2, string CustomField3, int? PackageQuantity, string VendorName, string ManufacturerName, string OrderCode, string ServiceCode, string BarCode, bool IsAssembly) item,
           ILookup<(string ItemId, string SerialNumber), DateTimeOffset?> serializedInstances,
           ILookup<(string id, string languageCode), string> translations,
           string[] legacyCustomFields,
           ILookup<string, string> itemBarCodes,
           string locale)
           =>
          new PicksForUserView
          {
              Id = item.Id,
              ItemExternalId = item.ExternalId,
              ItemName = item.Name,
              Description = translations[(item.Id, locale)]?.FirstOrDefault() ?? translations[(item.Id, "Default")]?.FirstOrDefault(),
              OwnCategory = item.CategoryName,
              ItemType = item.Type,
              CustomFieldValues = item.CustomFieldValues.ToSFIViews(
                  legacyCustomFields,
                  item.CustomField1,
                  item.CustomField2,
                  item.CustomField3),
              PackageQuantity = item.PackageQuantity ?? 1,
              Vendor = item.VendorName,
              Manufacturer = item.ManufacturerName,
              OrderCode = item.OrderCode,
              ServiceCode = item.ServiceCode,
              BarCode = item.BarCode ?? itemBarCodes[item.Id].FirstOrDefault(),
              Quantity = pick.Quantity - pick.ReturnedQuantity,
              DefinitionValue = pick.PhysicalCa?.DefinitionValue ?? pick.PhysicalCa?.Value,
              LevelId = pick.PhysicalCa?.LevelId,
              LevelName = pick.PhysicalCa?.LevelName,
              DueDate = serializedInstances?[(pick.ItemId, pick.SerialNumber)]?.FirstOrDefault(),
              IsAssembly = item.IsAssembly
          };

        /// <summary>
        /// Serialized lines always get the FifthBox rule and a null lot, so they group by item
        /// alone. Non-serialized lines keep their lot number and use typeOfReturn, unless
        /// typeOfReturn is Default; then the line's own state is used, falling back to Default.
        /// Example: serial "S1" with lot "L" gives (item, null, FifthBox). No serial, lot "L",
        /// Default return and null state give (item, "L", Default).
        /// </summary>
        private static (string ItemId, string LotNumber, LocationAssignmentRule Rule) GetReturnGroupKey(
            (string Id, string ItemId, LocationAssignmentRule? ItemState, string SerialNumber, string LotNumber) x,
            LocationAssignmentRule typeOfReturn)
            => (x.ItemId,
                string.IsNullOrEmpty(x.SerialNumber) ? x.LotNumber : null,
                !string.IsNullOrEmpty(x.SerialNumber) ? LocationAssignmentRule.FifthBox
                    : typeOfReturn == LocationAssignmentRule.Default ? x.ItemState ?? LocationAssignmentRule.Default : typeOfReturn);

        /// <summary>
        /// returnedQuantitiesByPickId must contain every pick Id passed in, or the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        private static (string Id, string SerialNumber, int Quantity) GetReturnedQuantity(
            (string Id, string ItemId, LocationAssignmentRule? ItemState, string SerialNumber, string LotNumber) y,
            Dictionary<string, PickForReturnView> returnedQuantitiesByPickId)
            => (y.Id, y.SerialNumber, returnedQuantitiesByPickId[y.Id].Quantity);

        /// <summary>
        /// Adds the quantities already taken for this item at this location to the location's
        /// stored quantity. For example, 4 stored plus taken entries of 2 and 1 gives 7.
        /// locationQuantity must contain the assignment's LocationId.
        /// </summary>
        private static (ItemLocationAssignmentView assignment, int quantity) GetLocationWithQuantity(
            ItemLocationAssignmentView assignment,
            Dictionary<string, int> locationQuantity,
            List<ItemLocationForReturnView> takenQuantities,
            string itemId)
            => (assignment,
                locationQuantity[assignment.LocationId] +
                    takenQuantities.Where(
                        x => x.ItemId == itemId && x.LocationId == assignment.LocationId
                    ).Sum(x => x.Quantity));

        /// <summary>
        /// A location qualifies only when the item and device match, the device is not a Vendomat
        /// and the rule equals the requested one. The lot check runs last and is reached only if
        /// every earlier condition holds. Reading assignment.Location.StorageDevice needs both
        /// objects to be set.
        /// </summary>
        private static bool IsLocationForReturn(
            ItemLocationAssignmentView assignment,
            DeviceType storageDeviceType,
            string itemId,
            string deviceId,
            LocationAssignmentRule requestedRule,
            string lotNumber,
            List<ItemLocationForReturnView> takenQuantities)
            => assignment.ItemId == itemId &&
               assignment.Location.StorageDevice.DeviceId == deviceId && storageDeviceType != DeviceType.Vendomat &&
               assignment.Rule == requestedRule &&
               LotNumberFilterHelper.IsLocationForReturnValid(lotNumber, assignment, storageDeviceType, takenQuantities);
    }
}
