/*
 * Builds item descriptors for the current principal's locale by pairing each item with one
 * translation, preferring the locale's culture code and falling back to the "Default" entry. Both
 * repository queries run without change tracking. Translations are loaded into a lookup keyed by
 * item id, then items are projected and matched against it in memory. The parameterless Get passes
 * null, so it covers every item, and wraps the lazily evaluated sequence as an IQueryable.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public class ItemDescriptorService : IItemDescriptorService
    {
        private readonly IItemRepository _itemRepository;
        private readonly IItemTranslationRepository _itemTranslationRepository;

        public ItemDescriptorService(IItemRepository itemRepository, IItemTranslationRepository itemTranslationRepository)
        {
            _itemRepository = itemRepository;
            _itemTranslationRepository = itemTranslationRepository;
        }

        public IQueryable<ItemDescriptor> Get()
        {
            return Get(null).AsQueryable();
        }

        public IEnumerable<ItemDescriptor> Get(string[] itemIds)
        {
            var locale = Thread.CurrentPrincipal.GetLocale();

            var itemsQuery = _itemRepository.Get().AsNoTracking();
            var translationsQuery = _itemTranslationRepository.Get().AsNoTracking().Where(t => t.TranslationEntry.CultureCode == locale || t.TranslationEntry.CultureCode == "Default");

            // The id filter applies only for 1 to 999 ids; null, empty or 1000-plus id arrays
            // leave both queries unfiltered, so every item is returned.
            if (itemIds != null && itemIds.Length > 0 && itemIds.Length < 1000)
            {
                translationsQuery = translationsQuery.Where(t => itemIds.Contains(t.ItemId));
                itemsQuery = itemsQuery.Where(x => itemIds.Contains(x.Id));
            }

            // ToLookup runs the translation query at once, while the item query below stays
            // deferred and runs each time the result is enumerated.
            var translations = translationsQuery.Select(
                    t => new
                    {
                        t.ItemId,
                        t.TranslationEntry.CultureCode,
                        t.TranslationEntry.Translation
                    })
                .ToLookup(t => t.ItemId);

            var items = itemsQuery.Select(x => new
            {
                x.Id,
                x.Name,
                x.ExternalId
            }).AsEnumerable().Select(x =>
            {
                // A lookup returns an empty sequence for an unknown key. If the locale is "fr-FR"
                // and only a "Default" row exists, that row is used and CultureCode reads
                // "Default". With neither, Description and CultureCode stay null.
                var getTranslationForLocale = translations[x.Id]?.FirstOrDefault(t => t.CultureCode == locale) ??
                                              translations[x.Id].FirstOrDefault(t => t.CultureCode == "Default");

                return new ItemDescriptor
                {
                    Id = x.Id,
                    Name = x.Name,
                    ExternalId = x.ExternalId,
                    Description = getTranslationForLocale?.Translation,
                    CultureCode = getTranslationForLocale?.CultureCode
                };
            });

            return items;
        }
    }
}
