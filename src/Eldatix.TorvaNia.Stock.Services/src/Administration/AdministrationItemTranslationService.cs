/*
 * Keeps the links between stock items and per-culture translation entries, where each item
 * translation points at a shared entry found by culture code and text. The single-item AddOrUpdate
 * finds or creates the entry, returns a link that already points at it, and otherwise reduces the
 * item's links in that culture to one and repoints it, or adds a new link. AddOrUpdateMany does
 * the same for a batch: it loads the items' links in one query and resolves translation entries
 * lazily, creating missing ones. New links get a GUID id through AddInternal before reaching the
 * base Add.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Notifications.Client.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    /// <summary>
    /// Class AdministrationItemTranslationService.
    /// </summary>
    public class AdministrationItemTranslationService : StockEntityService<ItemTranslation>, IItemTranslationService
    {
        private readonly IStockNotificationClient _stockNotificationClient;
        private readonly ITranslationEntryRepository _translationEntryRepository;
        private readonly IItemRepository _itemRepository;

        /// <summary>
        /// Initializes a new instance of the <see cref="AdministrationItemTranslationService"/> class.
        /// </summary>
        /// <param name="repository">The repository.</param>
        /// <param name="translationEntryRepository">The translation entry repository.</param>
        /// <param name="itemRepository">The item repository.</param>
        /// <param name="copier">The copier.</param>
        /// <param name="stockNotificationClient">The stock notification client.</param>
        public AdministrationItemTranslationService(
            IItemTranslationRepository repository,
            ITranslationEntryRepository translationEntryRepository,
            IItemRepository itemRepository,
            ObjectCopier copier,
            IStockNotificationClient stockNotificationClient
        ) : base(repository, copier)
        {
            _stockNotificationClient = stockNotificationClient;
            _translationEntryRepository = translationEntryRepository;
            _itemRepository = itemRepository;
        }

        /// <summary>
        /// Adds the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public override void Add(ItemTranslation item)
        {
            AddInternal(item);
        }

        /// <summary>
        /// Assigns a new GUID string only when the id is null or empty, so an id set by the caller
        /// is kept. Both the public Add and the private AddOrUpdate create links through here.
        /// </summary>
        private void AddInternal(ItemTranslation item)
        {
            if (string.IsNullOrEmpty(item.Id))
                item.Id = Guid.NewGuid().ToString();
            base.Add(item);
        }

        /// <summary>
        /// Adds or updates the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="cultureCode">The culture code.</param>
        /// <param name="translation">The translation.</param>
        /// <returns>ItemTranslation.</returns>
        public ItemTranslation AddOrUpdate(Item item, string cultureCode, string translation)
        {
            // The first flag is true only for items past their first version: Version 1 gives
            // false, Version 2 gives true.
            return AddOrUpdate(item.Id, cultureCode, translation, item.Version > 1, true);
        }

        /// <summary>
        /// Adds or updates the specified item identifier.
        /// </summary>
        /// <param name="itemId">The item identifier.</param>
        /// <param name="cultureCode">The culture code.</param>
        /// <param name="translation">The translation.</param>
        /// <returns>ItemTranslation.</returns>
        public ItemTranslation AddOrUpdate(string itemId, string cultureCode, string translation)
        {
            return AddOrUpdate(itemId, cultureCode, translation, true, true);
        }

        /// <summary>
        /// Adds or updates the many.
        /// </summary>
        /// <param name="cultureCode">The culture code.</param>
        /// <param name="itemTranslations">The item translations.</param>
        public void AddOrUpdateMany(string cultureCode, IReadOnlyCollection<(Item, string)> itemTranslations)
        {
            // Lazy, so the entry query and any inserts run only when the loop first reads Value.
            // An empty batch never enters the loop, so nothing is queried or created.
            var translationEntriesCache = new Lazy<ILookup<string, TranslationEntry>>(() =>
            {
                // Texts are trimmed at the end and null becomes empty, so "Red " and "Red" share
                // one entry. The set removes duplicates, so each text is looked up and created at
                // most once per batch.
                var translations = new HashSet<string>(itemTranslations.Select(x => x.Item2?.TrimEnd() ?? string.Empty));
                var translationEntries = _translationEntryRepository.Get()
                    .Where(x => x.CultureCode == cultureCode)
                    .Filter(translations, x => translations.Contains(x.Translation.TrimEnd()), x => x, x => translations.Contains(x.Translation?.TrimEnd()))
                    .ToList();

                // Texts already stored in this culture are skipped. Each remaining text is
                // inserted as a new entry.
                var found = new HashSet<string>(translationEntries.Select(x => x.Translation?.TrimEnd() ?? string.Empty));
                foreach (var translation in translations)
                {
                    if (!found.Contains(translation))
                    {
                        TranslationEntry te = null;
                        try
                        {
                            te = _translationEntryRepository.Add(cultureCode, translation);
                        }
                        catch (Exception ex) when (ex.IsUniqueKeyConstraintsValidationException())
                        {
                            ex.ResolveConstraintsValidationExceptionAsDetached();
                            te = _translationEntryRepository.Get(cultureCode, translation);
                        }
                        translationEntries.Add(te);
                    }
                }
                // Keyed by the same trimmed, null-as-empty text used in the loop, so each lookup
                // there matches.
                return translationEntries.ToLookup(x => x.Translation?.TrimEnd() ?? string.Empty);
            });
            var items = new HashSet<string>(itemTranslations.Select(x => x.Item1.Id));
            // Only links whose entry is in this culture are loaded, grouped by item id. An item
            // without links gets an empty group and goes to the add branch.
            var existingItemTranslations = Repository.Get()
                .Where(x => x.TranslationEntry.CultureCode == cultureCode)
                .Filter(items, x => items.Contains(x.ItemId), x => x, x => items.Contains(x.ItemId))
                .ToLookup(x => x.ItemId);

            var itemTranslationsToUpdate = new List<(string, string, string)>(); //ItemId, Translation, Culture

            foreach (var itemTranslation in itemTranslations)
            {
                var itemId = itemTranslation.Item1.Id;
                var existing = existingItemTranslations[itemId].ToArray();
                var translation = itemTranslation.Item2?.TrimEnd();
                var translationEntries = translationEntriesCache.Value[translation ?? string.Empty];

                if (existing.Any())
                {
                    // Nothing is written when any of the item's links in this culture already
                    // points at an entry with the wanted text.
                    if (!existing.Any(x => translationEntries.Any(y => y.InternalId == x.TranslationEntryInternalId)))
                    {
                        // The first stored link is rewritten in place to point at the first
                        // matching entry, keeping its Id, Version and item keys. Any further links
                        // for the item in this culture stay as they are, whereas the single-item
                        // path deletes them.
                        var storedTranslation = existingItemTranslations[itemId].First();
                        var translationEntry = translationEntries.First();
                        var item = new ItemTranslation
                        {
                            Id = storedTranslation.Id,
                            Version = storedTranslation.Version,
                            ItemId = storedTranslation.ItemId,
                            ItemInternalId = storedTranslation.ItemInternalId,
                            TranslationEntryInternalId = translationEntry.InternalId,
                            TranslationEntry = translationEntry
                        };
                        Update(item, storedTranslation.Id);
                        itemTranslationsToUpdate.Add((storedTranslation.ItemId, translation, cultureCode));
                    }
                }
                else
                {
                    var translationEntry = translationEntries.First();
                    // The link carries both the item id and the item's internal id from the batch
                    // tuple, plus the entry's internal id.
                    var item = new ItemTranslation
                    {
                        Id = Guid.NewGuid().ToString(),
                        ItemId = itemId,
                        ItemInternalId = itemTranslation.Item1.InternalId,
                        TranslationEntryInternalId = translationEntry.InternalId,
                    };
                    // Goes through AddInternal; the GUID set above is kept because it is not
                    // empty.
                    Add(item);
                    itemTranslationsToUpdate.Add((itemId, translation, cultureCode));
                }
            }
        }

        /// <summary>
        /// Looks up the entry for culture and text. If the item already links to that entry, the
        /// link is returned as is. Otherwise the entry is created when missing and the item's link
        /// in that culture is repointed or added.
        /// </summary>
        private ItemTranslation AddOrUpdate(string itemId, string cultureCode, string translation,
            bool notifyAdded, bool notifyUpdated)
        {
            var translationEntry = _translationEntryRepository.Get(cultureCode, translation);
            if (translationEntry != null)
            {
                // SingleOrDefault throws if the item has more than one link to the same entry.
                var itemTranslation = Get().SingleOrDefault(t =>
                    t.ItemId == itemId && t.TranslationEntryInternalId == translationEntry.InternalId);
                if (itemTranslation != null)
                    return itemTranslation;
            }
            else
            {
                // A newly created entry cannot have links yet, so the reuse check is skipped.
                translationEntry = _translationEntryRepository.Add(cultureCode, translation);
            }

            var existing = Get().Where(t => t.ItemId == itemId && t.TranslationEntry.CultureCode == cultureCode)
                .ToArray();

            // Keeps the first link and deletes the rest, so the item ends with one link per
            // culture. For example, three links lead to two deletes.
            foreach (var itemTranslation in existing.Skip(1))
            {
                Delete(itemTranslation);
            }

            var item = existing.FirstOrDefault();
            if (item != null)
            {
                // The navigation is cleared so that only TranslationEntryInternalId names the new
                // entry when the link is updated.
                item.TranslationEntry = null;
                item.TranslationEntryInternalId = translationEntry.InternalId;
                Update(item, item.Id);
                return item;
            }
            else
            {
                // Only ItemId and the entry's internal id are set; AddInternal supplies the id.
                var itemTranslation = new ItemTranslation {ItemId = itemId, TranslationEntryInternalId = translationEntry.InternalId };
                AddInternal(itemTranslation);
                return itemTranslation;
            }
        }
    }
}
