/*
 * Lists the picks of one item, made on one device, that still have quantity left to return, and
 * turns each into a return view. The item is loaded first. Its durability decides whether
 * consumable picks older than the configured return period are dropped. If the cost allocation
 * path carries a decision-enabled allocation, only picks tagged with that allocation stay. Cost
 * allocations, bar codes and translations are grouped into lookups once, so the per-pick
 * projection reads them by key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions;
using Eldatix.TorvaNia.Stock.Services.Extensions;
using Eldatix.TorvaNia.Stock.Extensions;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class DailyUsePickService : StockEntityService<Pick>, IPickService
    {
        /// <summary>
        /// Settings are read through Single, so there must be exactly one settings row, or the call
        /// throws.
        /// </summary>
        public IEnumerable<AvailablePickForReturnView> GetPickedItemsAvailableForReturnByDevice(PickInfoParameter parameter,
            string locale,
            string deviceId)
        {
            // Single throws when no item, or more than one item, has the requested id.
            var item = _itemsRepository.Get().Single(x => x.Id == parameter.ItemId);
            var itemIsDurable = item.StockDesignation() == StockDesignation.Durable;

            // Durable picks pass whatever their age, while non-durable picks must be newer than
            // the threshold derived from the consumable return period.
            IEnumerable<Pick> GetPicks(bool isDurable)
            {
                var consumablesTreshold = ConsumablesTreshold(_settings.Get().Single().TimePeriodForReturnConsumableItems);

                // A pick stays only while its quantity exceeds everything returned so far, both
                // the aggregate ReturnedQuantity and the individual return rows. For example,
                // Quantity 5 with ReturnedQuantity 2 and individual returns summing to 1 is kept,
                // since 5 > 3. With individual returns summing to 3, it is dropped.
                return Repository.Get()
                    // To not get all records from DB
                    .Where(pick => (isDurable || pick.CreatedOn > consumablesTreshold)
                        && pick.ItemId == parameter.ItemId
                        && pick.DeviceId == deviceId
                        && pick.Quantity > (pick.ReturnedQuantity ?? 0) +
                        // DailyUse with individual returns
                        (pick.ReturnedQuantities.Any() ? pick.ReturnedQuantities.Sum(q => q.Quantity) : 0))
                    .ToArray();
            }

            var items = GetPicks(itemIsDurable);

            // Only the first decision-enabled allocation in the parameter's path is used. When
            // none exists, no cost allocation filter applies.
            var physical = parameter.CostAllocationPath.CreateCostAllocationPath().FirstOrDefault(ca => ca.DecisionType.MustBeDecisionEnabled());

            if (physical != null)
            {
                // A pick matches when any one of its allocations equals the chosen one on level,
                // definition and value together.
                items = items.ToArray()
                    .Where(x => x.CostAllocations.Any(
                        ca => ca.LevelId == physical.LevelId &&
                              ca.DefinitionId == physical.DefinitionId &&
                              ca.Value == physical.Value));
            }

            // Lookup indexers yield an empty sequence for a missing key, so a pick with no
            // allocations gets a path built from an empty list.
            var pickCostAllocations = items
                .SelectMany(pick => pick.CostAllocations.Select(ca => new { pick.Id, CostAllocation = ca }))
                .ToLookup(x => x.Id, x => x.CostAllocation);

            var itemBarCodes = item.ExternalItemBarCodes.Where(e => e.TransactionEntry.IsDeleted == null).SelectMany(i => i.BarCodes.Select(b => new{Id=i.Id, BarCode=b})).ToLookup(x=>x.Id, x=>x.BarCode);

            // Keys are anonymous objects, which compare by value, so the freshly built keys in the
            // projection find these groups.
            var translations = item.Translations
                .Where(t => t.TranslationEntry.CultureCode == locale || t.TranslationEntry.CultureCode == "Default")
                .ToLookup(t => new { ItemId = item.Id, Locale = t.TranslationEntry.CultureCode }, t => t.TranslationEntry.Value);

            var legacyCustomFields = GetLegacyCustomFields();

            var serializedItemInstanceIds = GetSerializedItemInstanceIds(item.Id);

            // When the calculator reports a negative available quantity, the full pick quantity is
            // offered instead. For example, -1 on a pick of 4 yields 4.
            var result = (from pick in items
                let quantityAvailableForReturn = _disValueCalculator.Calculate(pick).QuantityAvailableForReturn < 0
                    ? pick.Quantity
                    : _disValueCalculator.Calculate(pick).QuantityAvailableForReturn
                let toolLife = new ToolLifeView(pick, _settings.Get().Single().AttentionLevel)
                let currentVendorSettings = _currentVendorSettings.Get(pick.ProjectId)
                let pickQuantity = quantityAvailableForReturn < 0 ? 0 : quantityAvailableForReturn
                select new AvailablePickForReturnView()
                    {
                        // PickedOn reads CreatedOn.Value, so every remaining pick must have a
                        // creation time. Loan end is computed only for serialized items. The
                        // description prefers the requested locale and falls back to "Default".
                        // The serialized instance lookup uses the key "ItemId|SerialNumber" and is
                        // skipped when the serial number is empty.
                        PickId = pick.Id,

                        LoanTimeEndsAt = item.IsSerialized ? CalculateFromTimePeriod(item.LoanTime.MaxAllowedPeriod(item.HasLoanTime), pick.CreatedOn) : (DateTimeOffset?)null,
                        CostAllocationPath = pickCostAllocations[pick.Id]?.ToList().CreateCostAllocationPath(),
                        PickedBy = pick.UserName,
                        PickedOn = pick.CreatedOn.Value,
                        Id = item.Id,
                        ItemExternalId = item.ExternalId,
                        ItemName = item.Name,
                        OrderCode = item.OrderCode,
                        ServiceCode = item.HasServiceCalibration
                                                ? item.ServiceCalibration.Code
                                                : null,
                        BarCode = item.BarCode ?? itemBarCodes[item.Id].FirstOrDefault(),
                        PricePerPiece = item.PricePerPiece.GetPricePerDispenseUnit(currentVendorSettings?.CurrencyRationFrom, currentVendorSettings?.CurrencyRationTo, item.Units) ?? 0,
                        GrossPricePerPiece = item.GrossPricePerPiece.GetPricePerDispenseUnit(currentVendorSettings?.CurrencyRationFrom, currentVendorSettings?.CurrencyRationTo, item.Units),
                        SerialNumber = pick.SerialNumber,
                        Description =
                            translations[new { ItemId = item.Id, Locale = locale }]?.FirstOrDefault()
                            ?? translations[new { ItemId = item.Id, Locale = "Default" }]?.FirstOrDefault(),
                        Quantity = pickQuantity < 0 ? 0 : pickQuantity,
                        IsSerialized = item.IsSerialized,
                        IsAssembly = item.IsAssembly,
                        Rule = pick.ItemState,
                        ItemStatus = item.Status,
                        CustomFieldValues = pick.CustomFieldValues.ToSFIViews(legacyCustomFields,
                            item.CustomField1, item.CustomField2, item.CustomField3),
                        OwnCategory = item.CategoryName,
                        ItemType = item.Type,
                        PackageQuantity = item.PackageQuantity ?? 1,
                        Vendor = item.VendorName,
                        Manufacturer = item.ManufacturerName,
                        UnitOfMeasure = item.Units.DispenseUnit.Value,
                        SerializedItemInstanceId = !string.IsNullOrEmpty(pick.SerialNumber) ? serializedItemInstanceIds?[string.Concat(pick.ItemId, "|", pick.SerialNumber)].FirstOrDefault() : null,
                        ToolLife = toolLife,
                        HasSpecialHandling = item.HasSpecialHandling,
                        HasLotNumbersTracking = item.HasLotNumbersTracking,
                        LotNumber = item.HasLotNumbersTracking ? pick.LotNumber : null,
                    }).ToList();

            // The list is fully built here, so the repository and the calculator are not queried
            // again when the caller enumerates it.
            return result;
        }
    }
}
