/*
 * Gathers pick information for one item on one device: the quantities still out on pending picks,
 * the physical location taken from the user's selected cost allocations, and item details such as
 * the translated description, bar code and custom fields. GetItemPicksInfo and GetPicksForItem
 * both draw on GetPending, which loads picks with quantity still unreturned and applies the
 * consumables return period from settings through ConsumablesTreshold. GetCostAllocations turns
 * the selected cost allocations into pick cost allocations that line up with the levels of the
 * device's active set. GetItemPicksInfo then uses the physical one of these to narrow the counted
 * picks. CalculateFromTimePeriod adds a time period to a date, using a fixed number of days for
 * each unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Data.Entity;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Lookups;
using DailyUseCodeType = Eldatix.TorvaNia.Stock.Lookups.CodeType;
using ItemType = Eldatix.TorvaNia.Stock.Lookups.ItemType;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class DailyUsePickService : StockEntityService<Pick>, IPickService
    {
        public ItemPicksInfoView GetItemPicksInfo(PickInfoParameter parameter, string deviceId)
        {
            // The locale of the current thread principal chooses which item translation fills
            // Description below.
            var locale = Eldatix.TorvaNia.Security.UserExtensions.GetLocale(System.Threading.Thread.CurrentPrincipal);

            // A transient pick is built only to carry the selection and device into
            // GetCostAllocations; it is not stored here.
            var pick = new Pick
            {
                SelectedCostAllocations = parameter.SelectedCostAllocations,
                DeviceId = deviceId
            };
            // Null when nothing was selected, which leaves physical null and skips the location
            // filter below.
            pick.CostAllocations = GetCostAllocations(pick, deviceId);

            var item = _itemRepository.Get(parameter.ItemId);

            // The physical Cost Allocation with code
            PickCostAllocation physical = null;

            // A local function, so both branches below run the same pending-pick query; tool items
            // ignore the consumables return period.
            IEnumerable<Pick> GetItemPicks(bool isTool) => GetPending(p =>
                                p.ItemId == parameter.ItemId &&
                                p.DeviceId == deviceId, isTool);

            IEnumerable<Pick> itemPicks = null;
            // Picks are loaded up front only for items that return during pick; otherwise they are
            // loaded only when cost allocations exist, so with neither, TotalNumberOfPieces is 0
            // and PickIds is empty.
            IEnumerable<Pick> itemPicksDuringReturn = item.HasReturnDuringPick
                ? GetItemPicks(item.Type == ItemType.Tool)
                : null;

            if (pick.CostAllocations != null && pick.CostAllocations.Any())
            {
                // Single throws unless exactly one selected allocation sits on a physical level.
                physical = pick.CostAllocations.Single(x => x.IsPhysical);

                // Reuses picks already loaded above instead of querying again.
                itemPicksDuringReturn = itemPicksDuringReturn ?? GetItemPicks(item.Type == ItemType.Tool);

                // Pieces at the physical location exclude picks taken for service calibration.
                // TotalNumberOfPieces counts all pending picks for the item on this device.
                itemPicks = itemPicksDuringReturn.Where(p =>
                                p.CostAllocations != null &&
                                p.CostAllocations.Any(ca => ca.IsPhysical && ca.DefinitionId == physical.DefinitionId) &&
                                p.ItemState != LocationAssignmentRule.ServiceCalibration);
            }


            // Loads the bar codes of all items grouped by item id; a lookup returns an empty
            // sequence for an item without codes, so FirstOrDefault then yields null.
            var codes = _dailyUseCodeEntityRepository
                            .Get()
                            .Where(x => x.CodeType == DailyUseCodeType.BarCode && x.EntityType == nameof(Item))
                            .ToLookup(x => x.EntityId, x => x.Code);

            var customFields = _itemCustomFieldValueService.GetLegacyCustomFields();

            // Description falls back to the "Default" culture when no translation matches the
            // locale, and is null when neither exists. Remaining pieces per pick are Quantity
            // minus ReturnedQuantity minus all return records, e.g. 10 - 2 - (3 + 1) = 4.
            // DefaultIfEmpty makes an empty set sum to 0, and ?? 0 covers picks never loaded.
            // PackageQuantity is 1 when unset, BarCode prefers the vendor bar code, and
            // PhysicalLocation prefers the definition value over the typed value.
            var itemInfo = new ItemPicksInfoView
            {
                Id = item.Id,
                ItemName = item.Name,
                ItemExternalId = item.ExternalId,
                Description = (item.Translations.FirstOrDefault(t => t.TranslationEntry.CultureCode == locale)
                    ?? item.Translations.FirstOrDefault(t => t.TranslationEntry.CultureCode == "Default"))?.TranslationEntry.Translation,
                OwnCategory = item.Category?.Name,
                ItemType = item.Type,
                IsAssembly = item.IsAssembly,
                PackageQuantity = item.PackageQuantity.GetValueOrDefault(1),
                CustomFieldValues = item.CustomFieldValues.ToSFIViews(customFields, item.CustomField1, item.CustomField2, item.CustomField3),
                Vendor = item.VendorItem?.VendorName,
                Manufacturer = item.ManufacturerItem?.ManufacturerName,
                OrderCode = item.VendorItem?.OrderCode,
                ServiceCode = item.HasServiceCalibration ? item.ServiceCalibration.Code : null,
                BarCode = item.VendorItem?.BarCode ?? codes[item.Id].FirstOrDefault(),
                HasServiceCalibration = item.HasServiceCalibration,
                HasReturnDuringPick = item.HasReturnDuringPick,
                PhysicalLocation = physical?.DefinitionValue ?? physical?.Value,
                NumberOfPieces = itemPicks?
                                    .Select(x => x.Quantity - x.ReturnedQuantity.GetValueOrDefault() - x.ReturnedQuantities.Sum(q => q.Quantity))
                                    .DefaultIfEmpty().Sum() ?? 0,
                TotalNumberOfPieces = itemPicksDuringReturn?
                                    .Select(x => x.Quantity - x.ReturnedQuantity.GetValueOrDefault() - x.ReturnedQuantities.Sum(q => q.Quantity))
                                    .DefaultIfEmpty().Sum() ?? 0,
                PickIds = itemPicksDuringReturn?.Select(x => x.Id).ToArray() ?? new string[] { }
            };

            return itemInfo;
        }

        /// <summary>
        /// The picks matching the filter that still have quantity left to return, with their
        /// returns and cost allocations loaded. Durable (tool) picks are kept whatever their age;
        /// other picks only while newer than the return period for consumables.
        /// </summary>
        private IEnumerable<Pick> GetPending(Expression<Func<Pick, bool>> filter, bool isTool)
        {
            // Settings must hold exactly one row, or Single throws.
            var consumablesTreshold = ConsumablesTreshold(_settings.Get().Single().TimePeriodForReturnConsumableItems);

            // Only picks with quantity left pass, e.g. Quantity 5 with ReturnedQuantity 2 and
            // returns of 3 has nothing left and is dropped. The Any() check gives 0 for a pick
            // with no return records. ToArray runs the query once so callers work on loaded data.
            return Repository.Get()
                .Where(filter)
                .Where(p => (isTool || p.CreatedOn > consumablesTreshold)
                    && p.Quantity > (p.ReturnedQuantity ?? 0) + (p.ReturnedQuantities.Any() ? p.ReturnedQuantities.Sum(q => q.Quantity) : 0))
                .Include(p => p.ReturnedQuantities)
                .Include(p => p.CostAllocations)
                .ToArray();
        }

        /// <summary>
        /// The item's picks on the device that still have quantity out, newest first, each with
        /// the physical cost allocation it was made on. Consumable items list only their last
        /// NumberOfPicksForConsumableItems picks.
        /// </summary>
        public IQueryable<PicksForItemView> GetPicksForItem(string itemId, string deviceId)
        {
            // The item may be null; then the consumable cap below is not applied.
            var item = _itemRepository.Get(itemId);
            // Passing true disables the age cutoff for every item type; consumables are limited by
            // count instead.
            var picks = GetPending(p => p.ItemId == itemId && p.DeviceId == deviceId, true)
                .OrderByDescending(p => p.CreatedOn)
                .AsEnumerable();

            if (item?.Type == ItemType.Consumable)
            {
                // Taken after the newest-first ordering, so the most recent picks are kept.
                picks = picks.Take(NumberOfPicksForConsumableItems);
            }

            // The first physical allocation is used, or null if there is none. The results are
            // loaded into an array and wrapped as a queryable, so any further query operators run
            // in memory.
            return picks
                .Select(p => new { Pick = p, Physical = p.CostAllocations?.FirstOrDefault(ca => ca.IsPhysical) })
                .Select(x => new PicksForItemView
                {
                    Id = x.Pick.Id,
                    UserName = x.Pick.UserName,
                    DefinitionValue = x.Physical?.DefinitionValue ?? x.Physical?.Value,
                    LevelId = x.Physical?.LevelId,
                    LevelName = x.Physical?.LevelName,
                    Quantity = x.Pick.Quantity - x.Pick.ReturnedQuantity.GetValueOrDefault() - (x.Pick.ReturnedQuantities?.Sum(q => q.Quantity) ?? 0),
                    DateOfPick = x.Pick.CreatedOn
                })
                .ToArray()
                .AsQueryable();
        }

        private ICollection<PickCostAllocation> GetCostAllocations(Pick pick, string deviceId)
        {
            // The active set is fetched before the empty check, so it is queried even when nothing
            // is selected.
            var setId = _deviceViewService.GetActiveCASet(deviceId);

            // A null or empty selection yields null, not an empty collection.
            if (pick.SelectedCostAllocations?.Any() != true)
            {
                return null;
            }

            // Ordered by Order so that array position matches the selection index used below.
            var levels = _costAllocationLevelRepository.Get()
                .Where(x => x.SetId == setId)
                .OrderBy(level => level.Order)
                .ToArray();

            return pick.SelectedCostAllocations.Select((item, index) =>
            {
                // Entries without a definition id skip the lookup.
                var definition = string.IsNullOrEmpty(item?.DefinitionId) ? null : _costAllocationDefinitionRepository.Get(item?.DefinitionId);

                // A definition's own level wins; otherwise the entry takes the level at its
                // position, e.g. the third selection without a definition gets levels[2], so such
                // selections must not outnumber the set's levels.
                var level = definition?.Level ?? levels[index];

                // Value keeps the raw typed value; DefinitionValue uses it only when the
                // definition allows custom values, else the definition's fixed value.
                return new PickCostAllocation
                {
                    Id = Guid.NewGuid().ToString(),
                    PickId = pick.Id,
                    Order = (byte)index,
                    LevelId = level.Id,
                    LevelName = level.LevelType.Name,
                    IsPhysical = level.IsPhysical,
                    DefinitionId = definition?.Id,
                    DefinitionValue = definition?.AllowCustomValue == true ? item.Value : definition?.Value,
                    CostCarrier = definition?.CostCarrier,
                    Value = item.Value
                };
            }).ToArray();
        }

        private DateTimeOffset? CalculateFromTimePeriod(TimePeriod timePeriod, DateTimeOffset? from)
        {
            // Returns null when the start date or either part of the period is missing.
            if (!from.HasValue ||
                timePeriod?.Value == null ||
                timePeriod?.Units == null)
                return null;

            // Units not matched by the switch leave zero, so the start date is returned unchanged.
            TimeSpan toTimeSpan = TimeSpan.Zero;

            switch (timePeriod.Units)
            {
                // Months count as 30 days each, so 2 months adds 60 days.
                case TimeUnits.Months:
                    toTimeSpan = TimeSpan.FromDays(30 * timePeriod.Value.Value);
                    break;

                case TimeUnits.Weeks:
                    toTimeSpan = TimeSpan.FromDays(7 * timePeriod.Value.Value);
                    break;

                case TimeUnits.Days:
                    toTimeSpan = TimeSpan.FromDays(timePeriod.Value.Value);
                    break;

                case TimeUnits.Hours:
                    toTimeSpan = TimeSpan.FromHours(timePeriod.Value.Value);
                    break;
            }

            return from + toTimeSpan;
        }

        /// <summary>
        /// With 14 days the cutoff is 14 days before the current UTC time; zero or negative gives
        /// MaxValue, which no CreatedOn exceeds, so GetPending then drops every non-tool pick.
        /// </summary>
        private DateTimeOffset ConsumablesTreshold(int timePeriodInDays) => timePeriodInDays > 0 ? DateTimeOffset.UtcNow.AddDays(-1 * timePeriodInDays) : DateTimeOffset.MaxValue;
    }
}
