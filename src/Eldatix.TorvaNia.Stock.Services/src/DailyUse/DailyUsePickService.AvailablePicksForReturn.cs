/*
 * Lists a user's or device's picks that still have quantity left to return, enriched into
 * AvailablePickForReturnView rows. Picks are narrowed in stages: by device and user in the
 * database, by unreturned quantity, then in memory by durable or consumable type, consumable age
 * and item access rights. The surviving pick ids and item ids then drive a series of batch
 * lookups: cost allocations, serialized instances, translations, custom fields, item data, vendor
 * currency ratios and bar codes. A final join projects each pick together with its item into a
 * view. That projection is deferred, so it runs when the caller enumerates the result.
 */
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions;
using Eldatix.TorvaNia.Stock.Services.Extensions;
using Eldatix.TorvaNia.Tasks.Contracts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Security;
using DailyUseCodeType = Eldatix.TorvaNia.Stock.Lookups.CodeType;
using ItemType = Eldatix.TorvaNia.Stock.Lookups.ItemType;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class DailyUsePickService : StockEntityService<Eldatix.TorvaNia.Stock.DailyUse.Pick>, IPickService
    {
        public IEnumerable<AvailablePickForReturnView> GetAvailablePicksForReturn(string deviceId, IPrincipal principal, LocationAssignmentRule rule, bool filterByUser, bool durablesOnly, bool consumablesOnly)
        {
            // The locale comes from Thread.CurrentPrincipal, not from the principal argument, so
            // descriptions follow the thread's culture even when another principal is passed.
            string locale = Thread.CurrentPrincipal.GetLocale();

            // Single() throws unless the settings source holds exactly one row. Consumable picks
            // created at or before this threshold are dropped further down.
            DateTimeOffset consumablesTreshold = ConsumablesTreshold(_settings.Get().Single().TimePeriodForReturnConsumableItems);
            
            // A device flagged this way sees picks from every device, so no device filter is
            // applied and no device id is passed to the serialized-instance lookup.
            bool isDeviceForReturnAllPicks = _deviceViewService.IsDeviceForReturnAllPicks(deviceId);

            // The query is read-only, so change tracking is turned off.
            var query = Repository.Get().AsNoTracking();

            if (!isDeviceForReturnAllPicks)
            {
                query = query.Where(entity => entity.DeviceId == deviceId);
            }

            if (filterByUser)
            {
                // The user name is read into a local so the query expression compares against a
                // plain string value.
                string userName = principal.GetUserName();
                query = query.Where(entity => entity.UserName == userName);
            }

            // The returned amount adds the legacy ReturnedQuantity column (null counts as 0) to
            // the sum of the ReturnedQuantities records. For example, Quantity 5, column 1 and
            // records of 2 and 1 give 4 returned, so the pick stays with 1 left. From AsEnumerable
            // onward, filtering runs in memory.
            var picksByType = query.Select(entity => new
            {
                entity.Id,
                entity.ItemId,
                entity.CreatedOn,
                entity.UserName,
                entity.SerialNumber,
                entity.Quantity,
                ReturnedQuantity = (entity.ReturnedQuantity ?? 0)
                    + (entity.ReturnedQuantities.Any() ? entity.ReturnedQuantities.Sum(q => q.Quantity) : 0),
                entity.ItemState,
                entity.LotNumber
            })
            .Where(x => x.Quantity > x.ReturnedQuantity)
            .AsEnumerable();

            // Maps every durable item's id to its HasServiceCalibration flag. Membership in the
            // map marks an item as durable, and the value is used only by the ServiceCalibration
            // rule.
            var durableItemIds = _itemRepository.Get().Where(x => x.Type == ItemType.Durable)
                .Select(x => new { x.Id, x.HasServiceCalibration })
                .AsEnumerable()
                .ToDictionary(x => x.Id, x => x.HasServiceCalibration);

            
            if (rule == LocationAssignmentRule.ServiceCalibration)
            {
                // The out variable named isDurable actually receives HasServiceCalibration. Only
                // picks of durable items with service calibration survive.
                picksByType = picksByType
                    .Where(r =>
                        durableItemIds.TryGetValue(r.ItemId, out bool isDurable) && isDurable);
            }

            // Every rule other than TopUp, and durablesOnly under any rule, restricts the result
            // to durable items.
            if (durablesOnly || rule != LocationAssignmentRule.TopUp)
            {
                picksByType = picksByType.Where(r => durableItemIds.ContainsKey(r.ItemId));
            }
            else
            {
                if (consumablesOnly)
                {
                    // Under TopUp with consumablesOnly, only non-durable picks created after the
                    // threshold remain.
                    picksByType = picksByType.Where(r => !durableItemIds.ContainsKey(r.ItemId) &&
                                                         r.CreatedOn > consumablesTreshold);
                }
                else
                {
                    // && binds tighter than ||. A pick is kept if it is a recent non-durable pick
                    // or if it is any durable pick.
                    picksByType = picksByType.Where(r => !durableItemIds.ContainsKey(r.ItemId) &&
                                                         r.CreatedOn > consumablesTreshold || durableItemIds.ContainsKey(r.ItemId));
                }
            }


            // Apply item read rights.
            picksByType = picksByType.ToArray()
                .Where(pick => _accessControlProvider.CheckAccess(principal,
                    "Item", "GetShopFloorInterface", pick.ItemId))
                .ToArray();

            // The ToArray above fixes the filtered, access-checked set. The four later
            // enumerations (this one, serial numbers, item ids and the final join) then reuse it
            // instead of re-running the filters and CheckAccess.
            var selectedPicksById = new HashSet<string>(picksByType.Select(x => x.Id));

            // Groups allocations by PickId. Indexing an ILookup with a pick that has no
            // allocations yields an empty sequence rather than throwing.
            var pickCostAllocations = _pickCostAllocationRepository.Get()
                .AsNoTracking()
                .Filter(
                    selectedPicksById,
                    x => selectedPicksById.Contains(x.PickId),
                    x => new
                    {
                        x.PickId,
                        x.Order,
                        x.LevelId,
                        x.LevelName,
                        x.DefinitionId,
                        x.DefinitionValue,
                        x.Value,
                        x.IsPhysical,
                        x.CostCarrier
                    },
                    x => selectedPicksById.Contains(x.PickId))
                .ToLookup(x => x.PickId,
                    x => new PickCostAllocation
                    {
                        PickId = x.PickId,
                        Order = x.Order,
                        LevelId = x.LevelId,
                        LevelName = x.LevelName,
                        DefinitionId = x.DefinitionId,
                        DefinitionValue = x.DefinitionValue,
                        Value = x.Value,
                        IsPhysical = x.IsPhysical,
                        CostCarrier = x.CostCarrier
                    });

            // Serialized picks are keyed as "ItemId|SerialNumber". For example, item A with serial
            // S1 becomes "A|S1". The same format is rebuilt when matching instances and again in
            // the final projection.
            var serialNumbers = picksByType
                .Where(x => !string.IsNullOrEmpty(x.SerialNumber))
                .Select(x => $"{x.ItemId}|{x.SerialNumber}")
                .ToArray();
            // This stays null when no pick has a serial number. The projection reads it with ?.
            // and only for picks that carry a serial number.
            ILookup<string, string> serializedItemInstanceIds = null;

            if (serialNumbers.Any())
            {
                // Passing null in place of the device id matches the all-picks device case above.
                serializedItemInstanceIds = _dailyUseSerializedItemInstanceService.GetEntitiesIncludedViews(isDeviceForReturnAllPicks ? null : deviceId)
                    .Where(x => serialNumbers.Contains($"{x.ItemId}|{x.SerialNumber}"))
                    .ToLookup(x => $"{x.ItemId}|{x.SerialNumber}", x => x.Id);
            }

            var itemIds = new HashSet<string>(picksByType.Select(x => x.ItemId));
            // The lookup key is an anonymous type with value equality. The keys built in the
            // Description projection must use the same property names, order and types (ItemId,
            // CultureCode) to hit these entries.
            var translations = _itemTranslationRepository.Get()
                .Where(t => t.TranslationEntry.CultureCode == locale || t.TranslationEntry.CultureCode == "Default")
                .AsNoTracking()
                .Filter(
                    itemIds,
                    t => itemIds.Contains(t.ItemId),
                    t => new { t.ItemId, t.TranslationEntry.CultureCode, t.TranslationEntry.Translation },
                    t => itemIds.Contains(t.ItemId))
                .ToLookup(t => new { t.ItemId, t.CultureCode }, t => t.Translation);

            // Custom field values are grouped per item and later merged with the legacy fields and
            // CustomField1-3 by ToSFIViews.
            var itemCustomFields = _itemCustomFieldValueRepository.Get()
                .AsNoTracking()
                .Filter(
                    itemIds,
                    x => itemIds.Contains(x.ItemId),
                    x => new { x.ItemId, x.CustomFieldId, x.Value },
                    x => itemIds.Contains(x.ItemId))
                .ToLookup(x => x.ItemId, x => new CustomFieldValueView {CustomFieldId = x.CustomFieldId, Value = x.Value});

            // Only the item columns that the view needs are projected, including vendor and
            // manufacturer data, loan time, units and service calibration.
            var itemData = _itemRepository.Get()
                .AsNoTracking()
                .Filter(
                    itemIds,
                    x => itemIds.Contains(x.Id),
                    x => new
                    {
                        Id = x.Id,
                        LoanTime = x.LoanTime,
                        x.ExternalId,
                        x.Name,
                        VendorId = x.VendorItem.VendorId,
                        x.VendorItem.OrderCode,
                        x.VendorItem.BarCode,
                        x.VendorItem.PricePerPiece,
                        x.VendorItem.GrossPricePerPiece,
                        x.IsAssembly,
                        x.IsSerialized,
                        x.Status,
                        x.CustomField1,
                        x.CustomField2,
                        x.CustomField3,
                        CategoryName = x.Category.Name,
                        x.Type,
                        x.PackageQuantity,
                        VendorName = x.VendorItem.VendorName,
                        ManufacturerName = x.ManufacturerItem.ManufacturerName,
                        x.HasLoanTime,
                        x.Units,
                        x.HasServiceCalibration,
                        x.HasSpecialHandling,
                        x.HasLotNumbersTracking,
                        x.ServiceCalibration
                    },
                    x => itemIds.Contains(x.Id));

            var legacyCustomFields = _itemCustomFieldValueService.GetLegacyCustomFields();

            // Only vendors with a currency get an entry. Other vendors pass null ratios to
            // GetPricePerDispenseUnit.
            var vendorSettings = _vendorSettings.Get()
                .Where(v => v.Currency != null)
                .Select(x => new {x.Id, x.CurrencyRationFrom, x.CurrencyRationTo})
                .ToDictionary(x => x.Id);

            // Holds the bar codes registered for items. They serve as a fallback when the vendor
            // item has none, and the first code per item is taken.
            var itemBarCodes = _dailyUseCodeEntityRepository.Get().Where(x =>
                    x.CodeType == DailyUseCodeType.BarCode && x.EntityType == "Item")
                .ToLookup(x => x.EntityId, x => x.Code);

            // GroupJoin followed by SelectMany acts as an inner join, so a pick whose item is
            // absent from itemData produces no row. A toolLife value is kept only for serialized,
            // service-calibrated assemblies whose ToolLife has a value.
            return picksByType
                .GroupJoin(itemData, pick => pick.ItemId, item => item.Id, (pick, joinedItems) => new {pick, joinedItems})
                .SelectMany(a => a.joinedItems,
                    (a, item) => new {a.pick, item}
                ).Select(a => new
                {
                    item = a,
                    featuredFieldValues = itemCustomFields[a.item.Id] ??
                                          Array.Empty<CustomFieldValueView>(),
                })
                .Select(a => new
                {
                    a.item,
                    a.featuredFieldValues,
                    vendorSettings = !string.IsNullOrEmpty(a.item.item.VendorId) && vendorSettings.ContainsKey(a.item.item.VendorId)
                        ? vendorSettings[a.item.item.VendorId]
                        : null
                })
                .Select(a => new
                {
                    item = a,
                    toolLife = a.item.item.HasServiceCalibration && a.item.item.IsAssembly &&
                               a.item.item.IsSerialized && a.item.item.ServiceCalibration.ToolLife.Value.HasValue
                        ? a.item.item.ServiceCalibration.ToolLife : null
                }).Select(x => new
                {
                    x.item,
                    x.toolLife,
                    pickQuantity = x.item.item.pick.Quantity - x.item.item.pick.ReturnedQuantity
                })
                .Select(a => new AvailablePickForReturnView
                {
                    PickId = a.item.item.pick.Id,
                    LoanTimeEndsAt = a.item.item.item.IsSerialized
                        ? CalculateFromTimePeriod(a.item.item.item.LoanTime.MaxAllowedPeriod(a.item.item.item.HasLoanTime),
                            a.item.item.pick.CreatedOn)
                        : (DateTimeOffset?) null,
                    CostAllocationPath = pickCostAllocations[a.item.item.pick.Id]
                        ?.ToList()
                        .CreateCostAllocationPath(),
                    PickedBy = a.item.item.pick.UserName,
                    PickedOn = a.item.item.pick.CreatedOn.Value,

                    Id = a.item.item.item.Id,
                    ItemExternalId = a.item.item.item.ExternalId,
                    ItemName = a.item.item.item.Name,
                    OrderCode = a.item.item.item.OrderCode,
                    ServiceCode = a.item.item.item.HasServiceCalibration
                        ? a.item.item.item.ServiceCalibration.Code
                        : null,
                    BarCode = a.item.item.item.BarCode ??
                        itemBarCodes[a.item.item.item.Id].FirstOrDefault(),
                    PricePerPiece = a.item.item.item.PricePerPiece.GetPricePerDispenseUnit(
                        a.item.vendorSettings?.CurrencyRationFrom,
                        a.item.vendorSettings?.CurrencyRationTo,
                        a.item.item.item.Units) ?? 0,
                    GrossPricePerPiece = a.item.item.item.GrossPricePerPiece.GetPricePerDispenseUnit(
                        a.item.vendorSettings?.CurrencyRationFrom,
                        a.item.vendorSettings?.CurrencyRationTo,
                        a.item.item.item.Units),
                    SerialNumber = a.item.item.pick.SerialNumber,
                    Description = translations[new {ItemId = a.item.item.item.Id, CultureCode = locale}].FirstOrDefault() ??
                        translations[new {ItemId = a.item.item.item.Id, CultureCode = "Default"}].FirstOrDefault(),
                    Quantity = a.pickQuantity < 0 ? 0 : a.pickQuantity,
                    IsSerialized = a.item.item.item.IsSerialized,
                    IsAssembly = a.item.item.item.IsAssembly,
                    Rule = a.item.item.pick.ItemState,
                    ItemStatus = a.item.item.item.Status,
                    CustomFieldValues = a.item.featuredFieldValues.ToSFIViews(legacyCustomFields, a.item.item.item.CustomField1,
                        a.item.item.item.CustomField2, a.item.item.item.CustomField3),
                    OwnCategory = a.item.item.item.CategoryName,
                    ItemType = a.item.item.item.Type,
                    PackageQuantity = a.item.item.item.PackageQuantity.GetValueOrDefault(1),
                    Vendor = a.item.item.item.VendorName,
                    Manufacturer = a.item.item.item.ManufacturerName,
                    UnitOfMeasure = a.item.item.item.Units.DispenseUnit.Value,
                    SerializedItemInstanceId = !string.IsNullOrEmpty(a.item.item.pick.SerialNumber) ? serializedItemInstanceIds?[$"{a.item.item.pick.ItemId}|{a.item.item.pick.SerialNumber}"].FirstOrDefault() : null,
                    ToolLife = a.toolLife,
                    HasSpecialHandling = a.item.item.item.HasSpecialHandling,
                    HasLotNumbersTracking = a.item.item.item.HasLotNumbersTracking,
                    LotNumber = a.item.item.item.HasLotNumbersTracking ? a.item.item.pick.LotNumber : null,
                });
        }
    }
}
