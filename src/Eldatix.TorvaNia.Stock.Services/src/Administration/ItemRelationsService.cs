/*
 * Builds read-only views of how stock items relate to each other: alternative items and their
 * chain, items sharing a catalog match, spare parts in both directions, and assembly components in
 * both directions. Each public method first queries relation or item rows and collects the ids of
 * the items it will show. It then loads their translations in the current principal's locale with
 * a "Default" fallback, and their custom field values, in bulk. Finally it shapes one view per
 * row. GetItemRelationViews and GetCustomFields are the shared helpers, and the catalog client is
 * only created when GetMatchingItems first needs it.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Catalog.Client;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.Administration;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public class ItemRelationsService : IItemRelationsService
    {
        private readonly IAdministrationItemService _itemService;
        private readonly IItemTranslationRepository _itemTranslationRepository;
        private readonly ISparePartRelationRepository _sparePartRelationRepository;
        private readonly IAssemblyItemRelationRepository _assemblyItemRelationRepository;
        private readonly IItemCustomFieldValueRepository _customFieldValueRepository;
        /// <summary>
        /// The catalog client is wrapped in a Lazy so that services which never ask for catalog
        /// matches never call the factory.
        /// </summary>
        private readonly Lazy<CatalogClient> _catalogClientLazy;

        private CatalogClient CatalogClient => _catalogClientLazy.Value;
        public ItemRelationsService(
             IAdministrationItemService itemService,
             ISparePartRelationRepository sparePartRelationRepository,
             IAssemblyItemRelationRepository assemblyItemRelationRepository,
             IItemTranslationRepository itemTranslationRepository,
             IItemCustomFieldValueRepository customFieldValueRepository,
             ICatalogClientFactory catalogClientFactory
             )
        {
            _itemService = itemService;
            _sparePartRelationRepository = sparePartRelationRepository;
            _assemblyItemRelationRepository = assemblyItemRelationRepository;
            _itemTranslationRepository = itemTranslationRepository;
            _customFieldValueRepository = customFieldValueRepository;
            // Passing true makes the Lazy thread-safe, so catalogClientFactory.Create runs at most
            // once even if several threads read CatalogClient at the same time.
            _catalogClientLazy = new Lazy<CatalogClient>(catalogClientFactory.Create, true);
        }
        public AlternativeItemView GetAlternativeItems(string itemId)
        {
            return GetAlternativeItemViews(itemId);
        }

        public IReadOnlyCollection<ItemRelationsView> GetAlternativeForItems(string itemId)
        {
            // The id is passed as the alternativeItemId filter, so the result is the items whose
            // AlternativeItemId equals itemId, that is, the items that name this one as their
            // alternative. A null or empty itemId applies no filter at all.
            return GetItemRelationViews(itemId);
        }

        public IReadOnlyCollection<ItemRelationsView> GetMatchingItems(string itemId)
        {
            // Only the catalog id of the requested item is read; an unknown item or one without a
            // catalog id ends in an empty result.
            var targetItemCatalogId = _itemService.Get().Where(x => x.Id == itemId).Select(x => x.CatalogId).FirstOrDefault();
            if (string.IsNullOrEmpty(targetItemCatalogId))
            {
                return Array.Empty<ItemRelationsView>();
            }
            // .Result blocks the calling thread until the catalog call completes, and a failed
            // call surfaces here as an AggregateException.
            var matchingItemIds = CatalogClient.GetMatchingItems(targetItemCatalogId).Result;
            // Covers both a null answer and an empty list from the catalog.
            if (matchingItemIds?.Any() != true)
            {
                return Array.Empty<ItemRelationsView>();
            }
            // The returned values are catalog ids, so they go into the third parameter and are
            // matched against CatalogId rather than the item Id.
            return GetItemRelationViews(null, null, matchingItemIds.ToArray());
        }

        public IReadOnlyCollection<SparePartRelationView> GetSparePartItems(string[] itemIds)
        {
            // Starts from the relations whose parent item is one of itemIds and joins each to the
            // item that is the spare part. This is an inner join, so a relation whose spare part
            // is not returned by _itemService.Get() is dropped. The item columns therefore
            // describe the spare part, not the parent.
            var spareParts =
                               (from s in _sparePartRelationRepository.Get().AsNoTracking()
                                where itemIds.Contains(s.ItemId)
                                join i in _itemService.Get() on s.SparePartId equals i.Id
                                select new
                                {
                                    s.Id,
                                    s.ItemId,
                                    s.SparePartId,
                                    s.Quantity,
                                    s.Positions,
                                    i.ExternalId,
                                    i.Name,
                                    i.Type,
                                    i.PackageQuantity,
                                    CategoryId = i.Category.Id,
                                    VendorId = i.VendorItem.VendorId,
                                    ManufacturerId = i.ManufacturerItem.ManufacturerId
                                }).ToArray();
            // The set removes duplicates when one spare part belongs to several parents, so
            // translations and custom fields are fetched once per spare part.
            var sparePartIds = new HashSet<string>(spareParts.Select(x => x.SparePartId));
            var locale = Thread.CurrentPrincipal.GetLocale();

            // Only the user's culture and the "Default" culture are fetched; every other culture
            // is filtered out in the database.
            var translationsQuery =
                          (from t in _itemTranslationRepository.Get().AsNoTracking()
                           where sparePartIds.Contains(t.ItemId)
                                 && (t.TranslationEntry.CultureCode == locale || t.TranslationEntry.CultureCode == "Default")
                           select new { t.ItemId, t.TranslationEntry.CultureCode, t.TranslationEntry.Translation });

            // The key is an anonymous type, which compares by value, so a new { ItemId,
            // CultureCode } built later finds the same group. A missing key yields an empty
            // sequence rather than throwing.
            var translations = translationsQuery.ToLookup(t => new { t.ItemId, CultureCode = t.CultureCode }, t => t.Translation);

            var itemCustomFields = GetCustomFields(sparePartIds);
            var items = new List<SparePartRelationView>();
            // The description prefers the user's locale and falls back to "Default". For example,
            // with locale "de-DE" and only a "Default" row for the spare part, the first lookup is
            // empty and the "Default" text is used; with neither it stays null. An item with no
            // custom field values gets an empty list.
            items.AddRange(spareParts.Select(x => new SparePartRelationView
            {
                Id = x.Id,
                ItemId = x.ItemId,
                SparePartId = x.SparePartId,
                Quantity = x.Quantity,
                Positions = x.Positions,
                ItemName = x.Name,
                ItemType = x.Type,
                ItemExternalId = x.ExternalId,
                PackageQuantity = x.PackageQuantity,
                VendorId = x.VendorId,
                ManufacturerId = x.ManufacturerId,
                CategoryId = x.CategoryId,
                ItemDescription =
                        translations[new { ItemId = x.SparePartId, CultureCode = locale }].FirstOrDefault() ??
                        translations[new { ItemId = x.SparePartId, CultureCode = "Default" }].FirstOrDefault(),
                CustomFieldValues = itemCustomFields[x.SparePartId].ToList()

            }));
            // Rows keep the order in which the database returned the joined relations.
            return items;
        }

        /// <summary>
        /// The reverse of GetSparePartItems: itemId is the spare part, and each row describes a
        /// parent item that uses it. Name, type, description and custom fields here all come from
        /// the parent (ItemId), not from the spare part.
        /// </summary>
        public IReadOnlyCollection<SparePartRelationView> GetSparePartForItems(string itemId)
        {
            var spareParts =
                (from s in _sparePartRelationRepository.Get().AsNoTracking()
                 where s.SparePartId == itemId
                 join i in _itemService.Get() on s.ItemId equals i.Id
                 select new
                 {
                     s.Id,
                     s.SparePartId,
                     s.ItemId,
                     s.Quantity,
                     s.Positions,
                     i.ExternalId,
                     i.Name,
                     i.Type,
                     i.PackageQuantity,
                     CategoryId = i.Category.Id,
                     VendorId = i.VendorItem.VendorId,
                     ManufacturerId = i.ManufacturerItem.ManufacturerId
                 }).ToArray();

            // Collects the parent item ids, since those are the items shown in the views.
            var sparePartItemIds = new HashSet<string>(spareParts.Select(x => x.ItemId));
            var locale = Thread.CurrentPrincipal.GetLocale();

            var translationsQuery =
                (from t in _itemTranslationRepository.Get().AsNoTracking()
                 where sparePartItemIds.Contains(t.ItemId)
                       && (t.TranslationEntry.CultureCode == locale || t.TranslationEntry.CultureCode == "Default")
                 select new { t.ItemId, t.TranslationEntry.CultureCode, t.TranslationEntry.Translation });

            var translations = translationsQuery.ToLookup(t => new { t.ItemId, CultureCode = t.CultureCode }, t => t.Translation);

            var itemCustomFields = GetCustomFields(sparePartItemIds);
            var items = new List<SparePartRelationView>();
            // Descriptions and custom fields are keyed by x.ItemId so they match the parent item
            // whose name is shown.
            items.AddRange(spareParts.Select(x => new SparePartRelationView
            {
                Id = x.Id,
                ItemId = x.ItemId,
                SparePartId = x.SparePartId,
                Quantity = x.Quantity,
                Positions = x.Positions,
                ItemName = x.Name,
                ItemType = x.Type,
                ItemExternalId = x.ExternalId,
                PackageQuantity = x.PackageQuantity,
                VendorId = x.VendorId,
                ManufacturerId = x.ManufacturerId,
                CategoryId = x.CategoryId,
                ItemDescription =
                       translations[new { ItemId = x.ItemId, CultureCode = locale }].FirstOrDefault() ??
                       translations[new { ItemId = x.ItemId, CultureCode = "Default" }].FirstOrDefault(),
                CustomFieldValues = itemCustomFields[x.ItemId].ToList()
            }));
            return items;
        }

        /// <summary>
        /// Pairs each spare part relation of the given assemblies with full views of both the
        /// assembly and the spare part.
        /// </summary>
        public IReadOnlyCollection<AssemblyItemSparePartView> GetAssemblyItemsInheritedSpareParts(string[] assemblyItemIds)
        {
            // This stays an unexecuted query. It is run once when building itemIds and again by
            // the foreach below, so each enumeration goes to the database.
            var spareParts = _sparePartRelationRepository.Get().Where(x => assemblyItemIds.Contains(x.ItemId)).Select(x => new { x.ItemId, x.SparePartId, x.Positions, x.Quantity });
            // The assembly ids are added to the spare part ids so one call to GetItemRelationViews
            // loads views for both sides of each relation.
            var itemIds = spareParts.Select(x => x.SparePartId).Concat(assemblyItemIds).ToArray();
            // Keyed by item Id so each relation can look up both of its items.
            var itemsDictionary = GetItemRelationViews(null, itemIds).ToDictionary(x => x.Id);

            var query = new List<AssemblyItemSparePartView>();
            foreach (var item in spareParts)
            {
                query.Add(new AssemblyItemSparePartView
                {
                    SparePart = item != null && itemsDictionary.ContainsKey(item.SparePartId) ? itemsDictionary[item.SparePartId] : null,
                    AssemblyItem = itemsDictionary[item.ItemId],
                    Positions = item.Positions,
                    Quantity = item.Quantity
                });
            }
            return query;
        }

        /// <summary>
        /// With isAssembly true, itemId is the assembly and each row describes one of its
        /// components (AssemblyItemId). With false, itemId is a component and each row describes an
        /// assembly that contains it (AssemblyId).
        /// </summary>
        public IReadOnlyCollection<AssemblyItemView> GetAssemblyItems(string itemId, bool isAssembly)
        {
            // The same flag picks both the filter column and the join column, so the joined item
            // is always the side opposite itemId.
            var assemblyItemsQuery =
                from s in _assemblyItemRelationRepository.Get().AsNoTracking()
                where isAssembly ? s.AssemblyId == itemId : s.AssemblyItemId == itemId
                join i in _itemService.Get() on (isAssembly ? s.AssemblyItemId : s.AssemblyId) equals i.Id
                select new
                {
                    s.Id,
                    s.AssemblyId,
                    s.AssemblyItemId,
                    s.Quantity,
                    s.Position,
                    i.ExternalId,
                    i.Name,
                    i.Type,
                    i.PackageQuantity,
                    CategoryId = i.Category.Id,
                    VendorId = i.VendorItem.VendorId,
                    ManufacturerId = i.ManufacturerItem.ManufacturerId
                };
            var assemblyItems = assemblyItemsQuery.ToArray();
            // These are the ids of the joined items; translations and custom fields are loaded for
            // them, not for itemId itself.
            var itemIds =
                isAssembly
                ? new HashSet<string>(assemblyItems.Select(x => x.AssemblyItemId))
                : new HashSet<string>(assemblyItems.Select(x => x.AssemblyId));
            var locale = Thread.CurrentPrincipal.GetLocale();

            var translationQuery =
               from t in _itemTranslationRepository.Get().AsNoTracking()
               where itemIds.Contains(t.ItemId)
                     && (t.TranslationEntry.CultureCode == locale || t.TranslationEntry.CultureCode == "Default")
               select new { t.ItemId, t.TranslationEntry.CultureCode, t.TranslationEntry.Translation };

            var translations = translationQuery.ToLookup(t => new { t.ItemId, CultureCode = t.CultureCode }, t => t.Translation);

            var itemCustomFields = GetCustomFields(itemIds);
            var items = new List<AssemblyItemView>();
            items.AddRange(assemblyItems.Select(x =>
            {
                // Picks the same side as the join, so the description and custom fields belong to
                // the item whose name is shown.
                var id = isAssembly ? x.AssemblyItemId : x.AssemblyId;
                return new AssemblyItemView
                {
                    Id = x.Id,
                    AssemblyId = x.AssemblyId,
                    AssemblyItemId = x.AssemblyItemId,
                    Quantity = x.Quantity,
                    Position = x.Position,
                    ItemName = x.Name,
                    ItemType = x.Type,
                    ItemExternalId = x.ExternalId,
                    PackageQuantity = x.PackageQuantity,
                    VendorId = x.VendorId,
                    ManufacturerId = x.ManufacturerId,
                    CategoryId = x.CategoryId,
                    ItemDescription = translations[new { ItemId = id, CultureCode = locale }].FirstOrDefault() ??
                                      translations[new { ItemId = id, CultureCode = "Default" }].FirstOrDefault(),
                    CustomFieldValues = itemCustomFields[id].ToList()
                };
            }));
            return items;

        }

        /// <summary>
        /// Follows the AlternativeItemId chain starting at itemId. The first link becomes
        /// AlternativeItem and the links after it become InheritedAlternativeItems. Each step in
        /// the chain is a separate database query.
        /// </summary>
        private AlternativeItemView GetAlternativeItemViews(string itemId)
        {
            var alternativeItemId = _itemService.Get().AsNoTracking().Where(x => x.Id == itemId).Select(x => x.AlternativeItemId).FirstOrDefault();
            // An item with no alternative returns an empty view and runs no further queries.
            if (string.IsNullOrEmpty(alternativeItemId))
            {
                return new AlternativeItemView();
            }

            var inheritedItemIds = new List<string>();
            // Reads the alternative of the direct alternative, which is the first inherited link.
            var inheritedId = _itemService.Get().AsNoTracking().Where(x => x.Id == alternativeItemId).Select(x => x.AlternativeItemId).FirstOrDefault();
            // The loop ends at a missing link, at an id already collected, or when the chain leads
            // back to the starting item, so a cycle cannot loop forever. For example, A→B→C→A with
            // itemId A gives alternative B and inherited [C], and stops when C points back to A.
            while (!string.IsNullOrEmpty(inheritedId) && !inheritedItemIds.Contains(inheritedId) && inheritedId != itemId)
            {
                inheritedItemIds.Add(inheritedId);
                inheritedId = _itemService.Get().AsNoTracking().Where(x => x.Id == inheritedId).Select(x => x.AlternativeItemId).FirstOrDefault();
            }

            // The direct alternative is added so one item query, one translation query and one
            // custom field query cover the whole chain.
            var itemIds = new HashSet<string>(inheritedItemIds.Concat(new[] { alternativeItemId }).Distinct());
            // The result is keyed by Id so the direct alternative and the inherited items can be
            // picked out below.
            var itemsDictionary =
               _itemService.Get().AsNoTracking().Filter(itemIds, x => itemIds.Contains(x.Id), x => new
               {
                   x.Id,
                   x.ExternalId,
                   x.Name,
                   x.Type,
                   x.PackageQuantity,
                   x.CategoryId,
                   VendorId = x.VendorItem.VendorId,
                   ManufacturerId = x.ManufacturerItem.ManufacturerId
               }, x => itemIds.Contains(x.Id)).ToDictionary(x => x.Id);

            var locale = Thread.CurrentPrincipal.GetLocale();

            var translationQuery =
              from t in _itemTranslationRepository.Get().AsNoTracking()
              where itemIds.Contains(t.ItemId)
                    && (t.TranslationEntry.CultureCode == locale || t.TranslationEntry.CultureCode == "Default")
              select new { t.ItemId, t.TranslationEntry.CultureCode, t.TranslationEntry.Translation };

            var translations = translationQuery.ToLookup(t => new { t.ItemId, CultureCode = t.CultureCode }, t => t.Translation);

            var itemCustomFields = GetCustomFields(itemIds);
            // If the direct alternative's item row is not found, an empty view is returned even
            // when inherited items were loaded.
            if (!itemsDictionary.ContainsKey(alternativeItemId))
            {
                return new AlternativeItemView();
            }
            var item = itemsDictionary[alternativeItemId];
            // The inherited items are taken from the dictionary filtered by inheritedItemIds, so
            // their order follows dictionary enumeration rather than the order of the chain.
            return new AlternativeItemView
            {
                AlternativeItem = new ItemRelationsView
                {
                    Id = item.Id,
                    ItemName = item.Name,
                    ItemExternalId = item.ExternalId,
                    ItemDescription = translations[new { ItemId = item.Id, CultureCode = locale }].FirstOrDefault() ??
                                      translations[new { ItemId = item.Id, CultureCode = "Default" }].FirstOrDefault(),
                    PackageQuantity = item.PackageQuantity,
                    ItemType = item.Type,
                    VendorId = item.VendorId,
                    ManufacturerId = item.ManufacturerId,
                    CategoryId = item.CategoryId,
                    CustomFieldValues = itemCustomFields[alternativeItemId].ToList()
                },
                InheritedAlternativeItems = itemsDictionary.Where(x => inheritedItemIds.Contains(x.Key)).Select(x => new ItemRelationsView
                {
                    Id = x.Value.Id,
                    ItemName = x.Value.Name,
                    ItemExternalId = x.Value.ExternalId,
                    ItemDescription = translations[new { ItemId = x.Value.Id, CultureCode = locale }].FirstOrDefault() ??
                                      translations[new { ItemId = x.Value.Id, CultureCode = "Default" }].FirstOrDefault(),
                    PackageQuantity = x.Value.PackageQuantity,
                    ItemType = x.Value.Type,
                    VendorId = x.Value.VendorId,
                    ManufacturerId = x.Value.ManufacturerId,
                    CategoryId = x.Value.CategoryId,
                    CustomFieldValues = itemCustomFields[x.Key].ToList()
                }).ToArray()
            };

        }

        /// <summary>
        /// The filters are combined with AND, and a null or empty argument skips its filter. If all
        /// three are skipped, every item returned by _itemService.Get() is loaded.
        /// </summary>
        private IReadOnlyCollection<ItemRelationsView> GetItemRelationViews(string alternativeItemId, string[] itemIds = null, string[] catalogIds = null)
        {
            var items = _itemService.Get().AsNoTracking();
            if (!string.IsNullOrEmpty(alternativeItemId))
                items = items.Where(x => x.AlternativeItemId == alternativeItemId);
            if (itemIds?.Any() == true)
                items = items.Where(x => itemIds.Contains(x.Id));
            if (catalogIds?.Any() == true)
                items = items.Where(x => catalogIds.Contains(x.CatalogId));

            var itemsQuery = items.Select(x => new
            {
                x.Id,
                x.ExternalId,
                x.Name,
                x.Type,
                x.PackageQuantity,
                CategoryId = x.Category.Id,
                VendorId = x.VendorItem.VendorId,
                ManufacturerId = x.ManufacturerItem.ManufacturerId
            });
            // Materialised once so the emptiness check and the view building both use the same
            // rows.
            var itemsQueryRes = itemsQuery.ToArray();
            // Returning early avoids the translation and custom field queries when there is
            // nothing to describe.
            if (itemsQueryRes.Count() == 0)
                return Array.Empty<ItemRelationsView>();

            // The set of loaded ids, which limits the translation and custom field queries to
            // these items.
            var ids = new HashSet<string>(itemsQueryRes.Select(x => x.Id));
            var locale = Thread.CurrentPrincipal.GetLocale();

            var translationQuery =
                from t in _itemTranslationRepository.Get().AsNoTracking()
                where ids.Contains(t.ItemId) &&
                      (t.TranslationEntry.CultureCode == locale || t.TranslationEntry.CultureCode == "Default")
                select new { t.ItemId, t.TranslationEntry.CultureCode, t.TranslationEntry.Translation };

            var translations = translationQuery.ToLookup(t => new { t.ItemId, CultureCode = t.CultureCode }, t => t.Translation);

            var itemCustomFields = GetCustomFields(ids);
            var itemRelations = new List<ItemRelationsView>();
            // The description uses the same locale-then-"Default" fallback as the other methods,
            // and an item with no custom field values gets an empty list.
            itemRelations.AddRange(itemsQueryRes.Select(x => new ItemRelationsView
            {
                Id = x.Id,
                ItemName = x.Name,
                ItemExternalId = x.ExternalId,
                ItemDescription =
                        translations[new { ItemId = x.Id, CultureCode = locale }].FirstOrDefault() ??
                        translations[new { ItemId = x.Id, CultureCode = "Default" }].FirstOrDefault(),
                PackageQuantity = x.PackageQuantity,
                ItemType = x.Type,
                VendorId = x.VendorId,
                ManufacturerId = x.ManufacturerId,
                CategoryId = x.CategoryId,
                CustomFieldValues = itemCustomFields[x.Id].ToList()
            }));
            return itemRelations;

        }

        /// <summary>
        /// Returns the custom field values grouped by item id. Because it is a lookup, callers can
        /// index any id, and an item with no values yields an empty sequence instead of throwing.
        /// </summary>
        private ILookup<string, CustomFieldValueView> GetCustomFields(HashSet<string> itemIds)
        {
            return
                  _customFieldValueRepository.Get().AsNoTracking().Filter(itemIds, x => itemIds.Contains(x.ItemId), x => new
                  {
                      x.ItemId,
                      x.CustomFieldId,
                      x.Value
                  }, x => itemIds.Contains(x.ItemId)).ToLookup(x => x.ItemId, x => new CustomFieldValueView
                  {
                      CustomFieldId = x.CustomFieldId,
                      Value = x.Value
                  });
        }
    }
}
