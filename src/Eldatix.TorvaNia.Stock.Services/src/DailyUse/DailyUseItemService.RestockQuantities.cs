/*
 * Works out which storage locations on one device can take a restock of a single item, and how
 * much each can still hold. The item's location assignments are totalled per location, filtered to
 * those that match the item, device, rule and lot and still have room, then ordered. Locations are
 * taken in that order until the requested quantity is covered. When none qualify, one record with
 * zero available quantity is built from the item so the caller always gets at least one entry.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using DailyUseCodeType = Eldatix.TorvaNia.Stock.Lookups.CodeType;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class DailyUseItemService : IDailyUseItemService, IReadOnlyService<Item>
    {
        private IEnumerable<ItemAvailableQuantity> GetItemQuantitiesForRestock(
            string deviceId,
            ItemRestockQuantity itemAction,
            IEnumerable<ItemAvailableQuantity> takenLocationViews,
            string[] legacyCustomFields)
        {
            // The current principal's locale picks the item's translated description further down.
            var locale = Thread.CurrentPrincipal.GetLocale();

            var quantity = itemAction.Quantity;

            // First throws when no item has the requested id. Serialized items always use the
            // serial-number rule, whatever rule the action asks for.
            var itemInfo = _repository.Get().Where(x => x.Id == itemAction.ItemId).Select(x => new {Id = x.Id, IsSerialized = x.IsSerialized}).First();
            var rule = itemInfo.IsSerialized
                ? LocationAssignmentRule.SerialNumber
                : itemAction.Rule;

            var locationAssignments = _dailyUseItemLocationAssignmentService.GetEntitiesViews(deviceId, new[] {itemAction.ItemId}, true, true, true).ToArray();
            // Several assignments can share a location, for example one per lot, so their
            // quantities are summed to give each location's total stock.
            var locationQuantity = locationAssignments
                .GroupBy(x => x.LocationId)
                .ToDictionary(x => x.Key, x => x.Sum(a => a.Quantity));

            // Assignments on other devices are dropped. A missing package quantity counts as 1,
            // and the lot number is kept only for lot-tracked assignments that hold stock. A
            // vending-machine location is kept only when its free room fits at least one whole
            // package. Lot-numbered locations come first, because null lot numbers sort last in
            // descending order, and then locations are ordered by device type. For vending
            // machines the room is rounded down to whole packages, so max 10, stock 3 and package
            // 4 give 7/4 = 1, which is 4 units; there a null max quantity gives a null room. For
            // other devices a null max is treated as int.MaxValue.
            var quantities = locationAssignments
                .Where(assignment => assignment.Location.StorageDevice.DeviceId == deviceId)
                .Select(assignment => new { assignment, deviceType = assignment.Location.StorageDevice.DeviceType })
                .Select(a=>new {a, packageQuantity = a.assignment.Item.PackageQuantity.GetValueOrDefault(1)})
                .Select(a => new { a, itemLocationQuantity = locationQuantity[a.a.assignment.LocationId] })
                .Select(a => new { a, lotNumber = a.a.a.assignment.Item.HasLotNumbersTracking && a.a.a.assignment.Quantity > 0 ? a.a.a.assignment.LotNumber : null })
                .Where(a => a.a.a.a.assignment.MaxQuantity == null || a.a.a.a.assignment.MaxQuantity > a.a.itemLocationQuantity)
                .Where(a => a.a.a.a.deviceType != DeviceType.VendingMachine ||
                            a.a.a.a.assignment.MaxQuantity == null ||
                            (a.a.a.a.assignment.MaxQuantity - a.a.itemLocationQuantity) >= a.a.a.packageQuantity)
                .Where(a=>a.a.a.a.assignment.ItemId == itemAction.ItemId)
                .Where(a=>LotNumberFilterHelper.IsLocationValid(itemAction.LotNumber, a.a.a.a.assignment, a.a.a.a.deviceType, takenLocationViews))
                .Where(a=>a.a.a.a.assignment.Rule  == rule)
                .Select(a => new
                {
                    a,
                    translation = a.a.a.a.assignment.Item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == locale) ??
                                  a.a.a.a.assignment.Item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == "Default")
                })
                .OrderByDescending(a => a.a.lotNumber)
                .ThenBy(a => a.a.a.a.a.deviceType)
                .Select(a => new
                {
                    itemAction.ItemActionListId,
                    a.a.a.a.a.assignment.ItemId,
                    a.a.a.a.a.assignment.Item,
                    a.a.a.a.a.assignment.Item.VendorItem,
                    a.a.a.a.a.assignment.Item.ManufacturerItem,
                    a.a.a.a.a.assignment.LocationId,
                    Description = a.translation?.TranslationEntry.Translation,
                    a.a.a.a.a.assignment.Rule,
                    itemAction.SerialNumbers,
                    Quantity = a.a.a.a.a.deviceType == DeviceType.VendingMachine
                        ?  ((a.a.a.a.a.assignment.MaxQuantity - a.a.a.itemLocationQuantity)
                           /a.a.a.a.packageQuantity)*a.a.a.a.packageQuantity
                        : (a.a.a.a.a.assignment.MaxQuantity ?? int.MaxValue) - a.a.a.itemLocationQuantity
                });
            // Every item bar code is loaded once and keyed by item id. It is used only when the
            // vendor item has no bar code.
            var itemBarCodes = _dailyUseCodeEntityRepository.Get().Where(x => x.CodeType == DailyUseCodeType.BarCode && x.EntityType == "Item")
                .ToLookup(x => x.EntityId, x => x.Code);
            // The running remainder is reduced by each location's room, and null room counts as
            // int.MaxValue. Adding the room back tests the remainder before that location, so a
            // location is taken while demand is still unmet. With a request of 10 and rooms of 6,
            // 6 and 6, the first two are taken (10, then 4 left) and the third is not (-2 left).
            // Quantity carries the full request on every record, while AvailableQuantity carries
            // that location's room. AssignmentsCount counts all fetched assignments, not only the
            // ones kept.
            var grouppedRecords = quantities
                .ToArray()
                .TakeWhile(view => (quantity -= view.Quantity ?? int.MaxValue) + (view.Quantity ?? int.MaxValue) > 0)
                .Select(view => new ItemAvailableQuantity
                {
                    Id = view.ItemId,
                    ItemExternalId = view.Item.ExternalId,
                    ItemName = view.Item.Name,
                    Description = view.Description,
                    OwnCategory = view.Item.Category?.Name,
                    ItemType = view.Item.Type,
                    CustomFieldValues = view.Item.CustomFieldValues.ToSFIViews(legacyCustomFields, view.Item.CustomField1, view.Item.CustomField2, view.Item.CustomField3),
                    PackageQuantity = view.Item.PackageQuantity.GetValueOrDefault(1),
                    Vendor = view.VendorItem?.VendorName,
                    Manufacturer = view.ManufacturerItem?.ManufacturerName,
                    OrderCode = view.VendorItem?.OrderCode,
                    ServiceCode = view.Item.HasServiceCalibration
                        ? view.Item.ServiceCalibration.Code
                        : null,
                    BarCode = view.VendorItem?.BarCode ?? itemBarCodes[view.ItemId].FirstOrDefault(),
                    IsSerialized = view.Item.IsSerialized,
                    IsAssembly = view.Item.IsAssembly,
                    Rule = view.Rule,
                    SerialNumbers = view.SerialNumbers,
                    Quantity = itemAction.Quantity,
                    AvailableQuantity = view.Quantity ?? 0,
                    UnitOfMeasure = view.Item.Units?.DispenseUnit,
                    LocationId = view.LocationId,
                    HasLotNumbersTracking = view.Item.HasLotNumbersTracking,
                    HasSpecialHandling = view.Item.HasSpecialHandling,
                    LotNumber = itemAction.LotNumber,
                    AssignmentsCount = locationAssignments.Length
                })
                .Where(view => view.Quantity > 0).ToArray();

            // The loop ends empty when no location qualifies or the requested quantity is not
            // positive.
            if (!grouppedRecords.Any())
            {
                // The item comes from an assignment if one was fetched, and otherwise from the
                // repository.
                var item = locationAssignments.FirstOrDefault()?.Item ??
                           _repository.Get().Where(x => x.Id == itemAction.ItemId).First();
                var add = ItemActionLocationService.CreateQuantityFromItem(item,
                    itemBarCodes, locale, legacyCustomFields);
                add.Rule = rule;
                add.Quantity = itemAction.Quantity;
                add.AvailableQuantity = 0;
                add.LotNumber = itemAction.LotNumber;
                add.AssignmentsCount = locationAssignments.Length;
                return new[] { add };
            }
            return grouppedRecords;
        }
    }
}
