/*
 * Builds daily-use stock views. The grouped query and the item list start from the assignments of
 * the session's current plant, whose item ids drive a merge of item records from two repository
 * queries; translations for the requested culture replace descriptions and names where one exists.
 * The grouped query then filters by search text and status, totals quantities over eligible
 * alternative items, builds a signal from each item's assignments and pages one row per item. The
 * other public members fetch metadata, units, the category tree and code references from
 * repositories with light projection. Several LINQ results stay deferred and are re-run each time
 * they are enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class DailyUseItemService : IDailyUseItemService, IReadOnlyService<Item>
    {
        public async Task<QueryResult<DailyUseItemGroupView>> GetItemGroupsAssignedByAccessGroupAsync(int maxNumberOfGroups,
            string searchQuery,
            Paging paging,
            string cultureCode)
        {
            // The search text is normalised once up front, so every later match uses the trimmed
            // value.
            TrimQuery(ref searchQuery);
            IReadOnlyDictionary<string, ItemTranslation> translations = await GetItemTranslations(cultureCode);
            // Materialised so the assignments are fetched once and can be enumerated again for the
            // total count at the end.
            var assignedItemIds = (await GetAssignedItems()).ToList();

            // The Select changes the assignment objects themselves. When the rule is not NoStock
            // and a positive locked quantity exists, Quantity becomes that locked quantity. For
            // example, Quantity 5 with QuantityLocked 3 becomes 3, while a NoStock assignment with
            // QuantityLocked 3 keeps 5. ToList runs this exactly once.
            var allAssignedItems = assignedItemIds.Select(assignment =>
            {
                if (assignment.Rule != LocationAssignmentRule.NoStock && assignment.QuantityLocked > 0)
                {
                    assignment.Quantity = assignment.QuantityLocked;
                }
                return (assignment.ItemId, assignment);
            }).ToList();

            // Groups every assignment of an item under its id. The signals below use these groups,
            // so signals ignore the search and status filters.
            var assignedItems = allAssignedItems.GroupBy(x => x.ItemId);
            var assignedPlantItemsIds = allAssignedItems.Select(x => x.ItemId).Distinct();

            // Keyed by item id, so the merged item records must not repeat an id, or ToDictionary
            // throws.
            IReadOnlyDictionary<string, dynamic> itemsDictionary = (await GetMergedDailyUseItems(assignedPlantItemsIds)).ToDictionary(x => (string)x.Id);

            // Deferred query, re-run by each of the three enumerations below. Assignments whose
            // item did not survive the merge are dropped. The search is a case-insensitive
            // substring match on the translated description, or on the item description when no
            // translation exists. Only the four listed statuses pass.
            var itemGroups = from pair in allAssignedItems
                             let assignment = pair.Item2
                             let item = itemsDictionary.GetValueOrDefault(pair.ItemId)
                             where item != null
                             let description = (string)(translations.GetValueOrDefault(pair.ItemId)?.Text ?? item.Description)
                             where string.IsNullOrEmpty(searchQuery) ||
                                   (description != null && description.IndexOf(searchQuery, StringComparison.OrdinalIgnoreCase) >= 0)
                             where item.Status == ItemStatus.Available ||
                                   item.Status == ItemStatus.Discontinued ||
                                   item.Status == ItemStatus.OnAlternative ||
                                   item.Status == ItemStatus.NoOrderAlternativeAvailable
                             select new
                             {
                                 AssignmentId = assignment?.Id,
                                 LocationId = assignment?.LocationId,
                                 ItemInfo = item,
                                 Quantity = assignment?.Quantity,
                                 SerialNumbers = assignment?.SerialNumbers,
                             };

            // Alternative ids of all merged items, used later to flag an item that is some other
            // item's alternative.
            var assignedAlternativeItems = itemsDictionary.Select(x => (string)x.Value.AlternativeItemId);

            // Each merged item's id, alternative id and status, the input from which eligible item
            // ids are derived.
            var alternativeItemIds = itemsDictionary
                .Select(x => new AlternativeItemPair { ItemId = x.Key, AlternativeItemId = x.Value.AlternativeItemId, Status = x.Value.Status })
                .ToList();

            // One entry per filtered assignment row, so an item assigned to two locations
            // contributes both quantities.
            var alternativeQuantities = itemGroups
                .Select(x => new AlternativeQuantity { ItemId = x.ItemInfo.Id, Quantity = x.Quantity })
                .ToList();

            // For each item id, sums the quantities of all filtered rows whose item is among its
            // eligible ids, or gives null when there are none. If A's eligible ids are {A, B} and
            // the rows are A:2, A:3 and B:4, A gets 9. Null quantities are skipped by Sum.
            var totalAlternativeQuantities = itemGroups.GroupBy(i => (string)i.ItemInfo.Id)
                .ToDictionary(x => x.Key, x =>
                {
                    var eligibleItemIds = alternativeItemIds.GetEligibleItemIdsFor(x.Key);
                    return eligibleItemIds == null || !eligibleItemIds.Any()
                        ? (int?)null
                        : alternativeQuantities.Where(q => eligibleItemIds.Contains(q.ItemId)).Sum(q => q.Quantity);
                });

            // Keeps only the first filtered row per item, so its assignment id, location, quantity
            // and serial numbers stand for the item. Paging is applied after the filtering.
            var uniqueItems = (from g in itemGroups.GroupBy(i => (string)i.ItemInfo.Id)
                               let item = g.First()
                               select item)
                .ApplyPaging(paging)
                .ToList();

            var itemsList = uniqueItems.ToList();
            // Only the paged items are checked, so the vendor lookup and calibration flags cover
            // just the current page.
            var hasServiceCalibration = itemsList.Where(x => x.ItemInfo.HasServiceCalibration).Select(x => (string)x.ItemInfo.Id).ToList();

            var vendorIds = itemsList.Where(x => x.ItemInfo.VendorId != null)
                                     .Select(x => (string)x.ItemInfo.VendorId)
                                     .Distinct();
            // Maps vendor id to vendor code, and the code becomes VendorName below.
            var vendors = (await ItemRepository.GetVendors(vendorIds)).ToDictionary(x => x.Id, x => x.Code);

            var ruleTypes = new[] { LocationAssignmentRule.MaximumMinimum, LocationAssignmentRule.MinimumOnly, LocationAssignmentRule.NoStock };
            // Deferred. Each assigned item must have at least one assignment with one of these
            // three rules, or First throws once signals is enumerated. The first such assignment's
            // id is paired with the signal taken from the item's total alternative quantity.
            var signals = assignedItems.Select(x => new ItemSignalValueRecord(x.First(y => ruleTypes.Contains(y.assignment.Rule)).assignment.Id, totalAlternativeQuantities.GetSignal(x.Key)));

            // isPrimaryItem is true only for a non-empty id. Calibration and vendor name are
            // filled only in that case, and EligibleAlternativesQuantity is null when the item has
            // no eligible ids.
            var groups = (
                from item in itemsList
                let itemId = (string)item.ItemInfo.Id
                let isPrimaryItem = !string.IsNullOrEmpty(itemId)
                let eligibleItemIds = alternativeItemIds.GetEligibleItemIdsFor(itemId)
                select new DailyUseItemGroupView
                {
                    AssignmentId = item.AssignmentId,
                    LocationId = item.LocationId,
                    ItemId = itemId,
                    AlternativeItemId = item.ItemInfo.AlternativeItemId,
                    AssignedAlternativeItem = assignedAlternativeItems.Contains(itemId),
                    Category = item.ItemInfo.Category?.Name,
                    CategoryId = item.ItemInfo.GetFirstValidCategoryId(),
                    Description = translations.GetValueOrDefault(itemId)?.Text ?? item.ItemInfo.Description,
                    Quantity = item.Quantity,
                    EligibleAlternativesQuantity = eligibleItemIds == null || !eligibleItemIds.Any() ? (int?)null : totalAlternativeQuantities.GetValueOrDefault(itemId),
                    QuantityUnits = item.ItemInfo.QuantityUnits,
                    FrequentlyUsed = item.ItemInfo.FrequentlyUsed,
                    SerialNumbers = item.SerialNumbers,
                    Signal = signals.GetSignal(itemId),
                    Status = item.ItemInfo.Status,
                    HasServiceCalibration = isPrimaryItem && hasServiceCalibration.Contains(itemId),
                    VendorName = isPrimaryItem && item.ItemInfo.VendorId != null ? vendors.GetValueOrDefault((string)item.ItemInfo.VendorId) : null
                }
            ).ToList();

            // The total counts distinct assigned item ids before the merge, search and status
            // filters, so it can exceed the number of rows that actually match.
            return new QueryResult<DailyUseItemGroupView>
            {
                Values = groups,
                TotalNumberOfResults = assignedItemIds.Select(x => x.ItemId).Distinct().Count()
            };
        }

        /// <summary>
        /// Collects lookups for one item together with its alternative, if it has one. Categories,
        /// spare part placeholders and their substitute info are queried for both ids.
        /// </summary>
        public async Task<DailyUseItemMetadataView> GetItemMetadataAsync(string itemId, string plantId, string cultureCode)
        {
            var plant = await GetPlant(plantId);

            var itemTranslations = await GetItemTranslations(cultureCode);
            var alternativeItemId = await Repository.GetAlternativeItemId(itemId);

            // One id when there is no alternative, otherwise the item followed by its alternative.
            var alternativeItemIds = alternativeItemId == null ? new[] { itemId } : new[] { itemId, alternativeItemId };
            var categoryIds = await Repository.GetRelatedCategoryIds(alternativeItemIds);

            var visualAids = await VisualAidService.GetVisualAidsByDescendantCategories(categoryIds);
            var availablePlants = await DailyUseRepository.GetItemAvailablePlants(itemId, alternativeItemId);
            var sparePartPlaceholders = await Repository.GetSparePartPlaceholders(alternativeItemIds);
            var sparePartPlaceholderIds = sparePartPlaceholders.Select(x => x.Id);
            // Units are fetched for the placeholder ids, not for the item itself.
            var placeholderQuantityUnits = await DailyUseRepository.GetItemsQuantityUnits(sparePartPlaceholderIds);

            // The substitute info is scoped to the plant's default location, whose Id is read
            // directly.
            var location = plant.GetDefaultLocation();
            var sparePartPlaceholderSubstituteInfo = await Repository.GetSparePartPlaceholderSubstituteInfo(alternativeItemIds, location.Id);

            return new DailyUseItemMetadataView
            {
                AvailablePlants = availablePlants,
                PlantCode = plant.Code,
                VisualAids = visualAids,
                HasAlternative = alternativeItemId != null,
                ItemTranslations = itemTranslations,
                QuantityUnits = placeholderQuantityUnits,
                SparePartPlaceholders = sparePartPlaceholders,
                SparePartPlaceholderSubstituteInfo = sparePartPlaceholderSubstituteInfo
            };
        }

        /// <summary>
        /// Passes the repository's quantity units straight through.
        /// </summary>
        public async Task<IEnumerable<QuantityUnits>> GetItemQuantityUnits()
        {
            return await DailyUseRepository.GetItemQuantityUnits();
        }

        /// <summary>
        /// Passes the repository's physical units through unchanged.
        /// </summary>
        public async Task<IReadOnlyCollection<PhysicalUnitOfMeasurement>> GetPhysicalUnitsOfMeasurement()
        {
            return await DailyUseRepository.GetPhysicalUnitsOfMeasurement();
        }

        /// <summary>
        /// Turns the flat category hierarchy into view nodes, each listing the items with
        /// compatible visual aids that belong to it.
        /// </summary>
        public async Task<ItemSummaryView<DailyUseItemCategory>> GetItemCategoryHierarchyAsync(string cultureCode)
        {
            var hierarchy = await Repository.GetItemCategoryHierarchy();
            var eligibleItems = await Repository.GetItemsWithCompatibleVisualAids();

            // Deferred. An item counts for a category when that category is its direct category or
            // appears in its hierarchy ids, so one item can show up under several ancestors. The
            // filter re-runs whenever the result is enumerated.
            var categories = hierarchy.Select(e => new DailyUseItemCategory
            {
                Id = e.Id,
                Name = e.Name,
                ParentId = e.ParentId,
                EligibleItems = eligibleItems.Where(item => item.CategoryId == e.Id || item.HierarchyCategoryIds.Contains(e.Id)).Select(x => x.Id)
            });

            return new ItemSummaryView<DailyUseItemCategory>
            {
                Values = categories,
                TotalNumberOfResults = hierarchy.Count()
            };
        }

        /// <summary>
        /// Projects each daily-use code entity into an entity id and code pair.
        /// </summary>
        public async Task<IEnumerable<DailyUseCodeReference>> GetDailyUseCodeReferences()
        {
            IEnumerable<DailyUseCodeEntity> codeReferences = await DailyUseRepository.GetDailyUseCodes();

            var deprecatedCodeReferences = codeReferences.Select(reference => new DailyUseCodeReference(reference.EntityId, reference.Code))
                                                         .ToList();

            return deprecatedCodeReferences;
        }

        /// <summary>
        /// Assigning through ref replaces the caller's variable with the trimmed description.
        /// </summary>
        private void TrimQuery(ref string searchQuery)
        {
            searchQuery = SearchQuery.TrimDescription(searchQuery);
        }

        /// <summary>
        /// Lists one Item per merged assigned item with an allowed status. The translated name is
        /// used when available. The grouping value depends on groupByType: ItemConfiguration uses
        /// Config, CouplingSize uses a length-by-height label for insert items only, and any other
        /// value, including null, gives an empty string.
        /// </summary>
        public async Task<IEnumerable<Item>> GetItemsAsync(ItemIntegrationGropingType? groupByType, string cultureCode)
        {
            IReadOnlyDictionary<string, ItemTranslation> translations = await GetItemTranslations(cultureCode);
            var assignedItems = await GetAssignedItems();
            var assignedPlantItemsIds = assignedItems.Select(x => x.ItemId);
            var items = await GetMergedDailyUseItems(assignedPlantItemsIds);
            // Same four allowed statuses as the grouped query.
            var itemsList = items.Where(x => x.Status == ItemStatus.Available || x.Status == ItemStatus.Discontinued
            || x.Status == ItemStatus.OnAlternative || x.Status == ItemStatus.NoOrderAlternativeAvailable);

            var itemsInLocation = from item in itemsList
                                  select new
                                  {
                                      item.Id,
                                      item.Name,
                                      item.Status,
                                      item.Type,
                                      item.CategoryId,
                                      item.Copyrighted,
                                      item.FrequentlyUsed,
                                      item.QuantityUnitOfMeasurementId,
                                      item.CustomFieldValues,
                                      item.ManufacturerName,
                                      item.ManufacturerPartNumber,
                                      item.ManufacturerType,
                                      item.ManufacturerTypeId,
                                      item.PartId,
                                      item.PartType,
                                      item.PartTypeId,
                                      item.Height,
                                      item.Length,
                                      item.Config,
                                      item.HasServiceCalibration,
                                      item.Weight,
                                      item.QuantityUnits
                                  };

            // Keeps the first record per id, because the merged sources can repeat an item.
            var groupedItems = itemsInLocation.GroupBy(x => x.Id).Select(g => g.First());
            // Only Insert-type items get a coupling label; other items fall back to an empty
            // string in the select below.
            var couplingSizeGroups = groupByType == ItemIntegrationGropingType.CouplingSize ? groupedItems.Where(x => x.Type.Equals((int)ItemType.Insert)).Select(i => new
            {
                Id = i.Id,
                GroupBy = BuildCouplingSizeIdentifier(i.Length, i.Height)
            }) : Enumerable.Empty<dynamic>();

            // The coupling label for an item is found by a linear search over the deferred label
            // sequence.
            return from i in itemsInLocation.GroupBy(x => x.Id).Select(g => g.First())
                   let itemId = (string)i.Id
                   let translation = translations.GetValueOrDefault(itemId)
                   select new Item(
                       itemId,
                       translation != null ? translation.Name : i.Name,
                       i.Status,
                       (ItemType)i.Type,
                       groupByType == ItemIntegrationGropingType.ItemConfiguration ? i.Config : ((couplingSizeGroups.FirstOrDefault(ie => ie.Id == itemId)?.GroupBy) ?? string.Empty),
                       i.CategoryId,
                       copyrighted: i.Copyrighted,
                       frequentlyUsed: i.FrequentlyUsed,
                       unitOfMeasurementId: i.QuantityUnitOfMeasurementId,
                       customFieldValues: i.CustomFieldValues,
                       manufacturerName: i.ManufacturerName,
                       manufacturerPartNumber: i.ManufacturerPartNumber,
                       manufacturerType: i.ManufacturerType,
                       manufacturerTypeId: i.ManufacturerTypeId,
                       partId: i.PartId,
                       partType: i.PartType,
                       partTypeId: i.PartTypeId,
                       height: i.Height,
                       length: i.Length,
                       config: i.Config,
                       hasServiceCalibration: i.HasServiceCalibration,
                       weight: i.Weight,
                       quantityUnitOfMeasurementValue: i.QuantityUnits
                   );
        }

        /// <summary>
        /// Yields an empty string unless both sizes exist. Length 12.5 and height 3 give "12.5x3.0
        /// mm", with the decimal separator taken from the current culture.
        /// </summary>
        private string BuildCouplingSizeIdentifier(decimal? length, decimal? height)
        {
            return length == null || height == null
                ? string.Empty
                : $"{length.GetValueOrDefault():0.0}x{height.GetValueOrDefault():0.0} mm";
        }

        /// <summary>
        /// Assignments are queried for the session's current plant, filtered by the daily-use codes
        /// loaded first.
        /// </summary>
        private async Task<IReadOnlyCollection<ItemLocationAssignmentView>> GetAssignedItems()
        {
            IEnumerable<DailyUseCodeEntity> codeReferences = await DailyUseRepository.GetDailyUseCodes();
            var assignedItems = await Repository.QueryAssignments(SessionInfo.CurrentPlantId, codeReferences);
            return assignedItems;
        }

        /// <summary>
        /// Maps each item id to its name and parent id, and throws on a repeated id.
        /// </summary>
        private async Task<IDictionary<string, Tuple<string, string>>> GetItemsAndParentCategory()
        {
            return (await Repository.GetAllItems()).ToDictionary(x => x.Id, x => new Tuple<string, string>(x.Name, x.ParentId));
        }

        /// <summary>
        /// Merges two item sources. Assigned items come through an inner join with the calibration
        /// flag, and those whose id matches an integration-center master item are dropped. Assigned
        /// ids the repository reports as not cached are fetched separately with a left join. The
        /// left-join results come first in the returned sequence.
        /// </summary>
        private async Task<IEnumerable<dynamic>> GetMergedDailyUseItems(IEnumerable<string> assignedPlantItemsIds)
        {
            var jti = await ItemRepository.GetItemsByIds(assignedPlantItemsIds, JoinType.InnerJoin, includeHasServiceCalibration: true);

            // Empty link ids are removed before master items are requested.
            var integrationCenterIds = (from ics in (await Repository.GetLinksToIntegrationCenter()).Select(x => x.Id)
                                        where !string.IsNullOrEmpty(ics)
                                        select ics).ToArray();
            var masterItems = await ItemRepository.GetMasterItems(integrationCenterIds);

            // Anti-join: only items whose id has no match among the integration-center master
            // items reach the grouping, so every match count is 0 and discontinued items are kept.
            var its = from item in jti

                      join ics in masterItems on item.Id equals ics.Id into assignedInPlantItems
                      from matchItem in assignedInPlantItems.DefaultIfEmpty()
                      where matchItem == null

                      group new { item, MatchCount = assignedInPlantItems.Count() } by new { Discontinued = item.Status == ItemStatus.Discontinued || item.Status == ItemStatus.SchedDiscontinued, item.Id } into grouped

                      let matchCounted = grouped.Sum(x => x.MatchCount)
                      let keepable = grouped.Key.Discontinued == false || (grouped.Key.Discontinued && matchCounted == 0)
                      where keepable
                      select grouped.Select(x => x.item).OrderByDescending(x => x.Id).First();

            var assignedPlantItemsIdsMissingInIntCenter = await Repository.GetNotCachedAssignedIds(assignedPlantItemsIds);
            // The second query runs only when some assigned ids are missing.
            var lti = assignedPlantItemsIdsMissingInIntCenter.Any() ? await ItemRepository.GetItemsByIds(assignedPlantItemsIdsMissingInIntCenter, JoinType.LeftJoin) : Enumerable.Empty<dynamic>();

            // The left-join part is materialised, while the filtered inner-join part stays
            // deferred.
            return lti.ToList().Concat(its);
        }

        /// <summary>
        /// Loads translated descriptions for the requested culture, also passing "en", and groups
        /// the translation texts per item and culture into one ItemTranslation each.
        /// </summary>
        private async Task<IReadOnlyDictionary<string, ItemTranslation>> GetItemTranslations(string cultureCode)
        {
            var results = from translation in await Repository.GetItemTranslatedDescriptions(cultureCode, "en")
                          group translation.Translation by new { translation.ItemId, translation.CultureCode } into grouping
                          let translationCultureCode = grouping.Key.CultureCode
                          let itemId = grouping.Key.ItemId
                          select new ItemTranslation(itemId, translationCultureCode, grouping);

            // Keyed by item id alone, so the results must hold a single culture group per item, or
            // ToDictionary throws.
            var dictionary = results.ToDictionary(x => x.ItemId);
            return dictionary;
        }
    }
}
