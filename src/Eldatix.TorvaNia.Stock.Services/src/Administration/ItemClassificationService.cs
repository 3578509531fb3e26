/*
 * Proposes a cost-based classification for every item. It totals each item's recent usage costs
 * and ranks the items by that cost. It then walks the ranked list to give each item its share and
 * its cumulative share of the total. Each cumulative share is compared with the A and B thresholds
 * from the purchase service to choose a proposed classification, which is shown beside the current
 * one. Descriptions and custom field values come from bulk lookups, and the list is returned as an
 * in-memory queryable.
 */
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Purchase.Client;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public class ItemClassificationService : IItemClassificationService
    {
        private readonly IItemRepository _itemRepository;
        private readonly IItemTranslationRepository _itemTranslationRepository;
        private readonly IItemCustomFieldValueRepository _itemCustomFieldValueRepository;
        private readonly IPurchaseClient _purchaseClient;
        private readonly IUsageCostEventService _usageCostEventService;

        public ItemClassificationService(
            IUsageCostEventService usageCostEventService,
            IItemRepository itemRepository,
            IItemTranslationRepository itemTranslationRepository,
            IItemCustomFieldValueRepository itemCustomFieldValueRepository,
            IPurchaseClientFactory purchaseClientFactory)
        {
            _usageCostEventService = usageCostEventService;
            _itemRepository = itemRepository;
            _itemTranslationRepository = itemTranslationRepository;
            _itemCustomFieldValueRepository = itemCustomFieldValueRepository;
            // The purchase client is created once here and reused for every call on this instance.
            _purchaseClient = purchaseClientFactory.Create();
        }

        public IQueryable<ItemClassificationView> GetItemClassifications(int numberOfDays)
        {
            // The cutoff is the date part of UTC now minus numberOfDays, so only events after that
            // midnight are counted.
            var timeBreakPoint = DateTimeOffset.UtcNow.AddDays(-numberOfDays).Date;
            // Blocks until the purchase service returns the thresholds used in the loop.
            var settings = _purchaseClient.GetItemClassificationSettingsAsync().Result;

            var usageCosts = _usageCostEventService.Get().Where(x => x.TimeStamp > timeBreakPoint).ToArray()
                        .ToLookup(x => x.ItemId);

            // Items with no usage in the window get a cost of zero. Sorting by descending cost
            // makes the running cumulative percentage start from the costliest items.
            var classifications =
                           _itemRepository.Get()
                           .AsEnumerable()
                           .Select(item => new ItemClassificationView
                           {
                               Id = item.Id,
                               ItemName = item.Name,
                               ItemExternalId = item.ExternalId,
                               ItemType = item.Type,
                               PackageQuantity = item.PackageQuantity,
                               CategoryId = item.CategoryId,
                               VendorId = item.VendorItem?.VendorId,
                               ManufacturerId = item.ManufacturerItem?.ManufacturerId,
                               CostOfPicks = usageCosts.Contains(item.Id) ? usageCosts[item.Id].Sum(x => x.UsageCost) : decimal.Zero,
                               ActualClassification = item.Classification
                           })
                           .OrderByDescending(x => x.CostOfPicks).ToList();

            var itemIds = new HashSet<string>(classifications.Select(x => x.Id).Distinct());
            var locale = Thread.CurrentPrincipal.GetLocale();

            // Only the caller's locale and "Default" are fetched, keyed by item and culture so
            // each item can fall back from one to the other.
            ILookup<(string ItemId, string CultureCode), string> translations =
                _itemTranslationRepository.Get()
                .AsNoTracking()
                .Where(t => itemIds.Contains(t.ItemId) && (t.TranslationEntry.CultureCode == locale || t.TranslationEntry.CultureCode == "Default"))
                .Select(t => new { t.ItemId, t.TranslationEntry.CultureCode, t.TranslationEntry.Translation })
                .ToLookup(t => (t.ItemId, t.CultureCode), t => t.Translation);

            var customFieldValuesLookup = _itemCustomFieldValueRepository.Get().AsNoTracking()
                        .Filter(itemIds, x => itemIds.Contains(x.ItemId),
                                x => new { x.ItemId, x.CustomFieldId, x.Value }, x => itemIds.Contains(x.ItemId))
                        .ToLookup(x => x.ItemId, x => new CustomFieldValueView
                        {
                            CustomFieldId = x.CustomFieldId,
                            Value = x.Value
                        });

            // DefaultIfEmpty keeps the total at zero when there are no items.
            var totalCost = classifications.Select(x => x.CostOfPicks).DefaultIfEmpty().Sum();
            decimal cumulativeCost = 0;

            // The first branch sets this counter to 2; the other branches read it and then
            // increment it.
            int currentClassification = 1;
            foreach (var classification in classifications)
            {
                // Divides by hundredths of the total: with a total of 200 and an item cost of 50,
                // 50 / 2 gives 25. A zero total gives every item 100.
                classification.PercentageOfTotalCost = totalCost != decimal.Zero ?
                                            (int)Math.Round(classification.CostOfPicks / (totalCost / 100)) : 100;

                // The cost is added to the running sum before dividing, so costs 120, 50 and 30
                // give cumulative values 60, 85 and 100.
                classification.CumulativePercentageOfTotalCost = totalCost != decimal.Zero ?
                                            (int)Math.Round((cumulativeCost += classification.CostOfPicks) / (totalCost / 100)) : 100;


                // Items within OwnClassificationA take this branch, items below A plus B take the
                // next one, and the rest take the last.
                if (classification.CumulativePercentageOfTotalCost <= settings.OwnClassificationA)
                {
                    // Always yields the value 1 and sets the counter to 2.
                    classification.ProposedClassification = (ItemClassification)Math.Min(currentClassification = 2,
                                                                                    1);
                }
                else if (classification.CumulativePercentageOfTotalCost < settings.OwnClassificationA + settings.OwnClassificationB)
                {
                    // Yields the smaller of the counter's current value and 2, then increments the
                    // counter.
                    classification.ProposedClassification = (ItemClassification)Math.Min(currentClassification++,
                                                                                    2);
                }
                else
                {
                    classification.ProposedClassification = (ItemClassification)Math.Min(currentClassification++,
                                                                                    3);
                }

                // Uses the locale first, then "Default", and is null when neither exists.
                classification.ItemDescription =
                    translations[(classification.Id, locale)]?.FirstOrDefault()
                    ?? translations[(classification.Id, "Default")]?.FirstOrDefault();
                classification.CustomFieldValues = customFieldValuesLookup[classification.Id]?.ToArray() ?? Array.Empty<CustomFieldValueView>();
            }

            // Any further LINQ on the result runs in memory over the list computed above.
            return classifications.AsQueryable();
        }
    }
}
