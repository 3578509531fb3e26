/*
 * Exposes item translations as flat import/export records, one per item and keyed by its external
 * id, with one string property per culture whose name is the culture code without hyphens. Reading
 * joins items and translations in memory and fills those properties by reflection. Writing goes
 * the other way: each record's Id is mapped to a store item id through the id store, translations
 * whose property is empty are deleted, and new or changed texts are queued per culture code.
 * Deletions run in one unit of work, then each culture's writes run in a unit of work of their
 * own. Add, Update and their batch forms all share TransformApplyMany, and every delete path
 * shares DeleteForExternalIds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;
using Eldatix.TorvaNia.Stock.Administration;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Services;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public class ImportExportTranslationService : Contracts.Administration.Services.ImportExport.IImportExportTranslationService
    {
        private readonly IAdministrationItemService _itemService;
        private readonly IItemTranslationService _itemTranslationService;
        /// <summary>
        /// Maps a record's Id to the item id that translations are keyed by (ItemId); both write
        /// and delete paths resolve ids through it.
        /// </summary>
        private readonly IItemIdStore _itemIdStore;
        private readonly IUnitOfWorkConfigurator _unitOfWorkConfigurator;

        public ImportExportTranslationService(
            IAdministrationItemService itemService,
            IItemIdStore itemIdStore,
            IItemTranslationService itemTranslationService, 
            IUnitOfWorkConfigurator unitOfWorkConfigurator)
        {
            _itemService = itemService;
            _itemTranslationService = itemTranslationService;
            _itemIdStore = itemIdStore;
            _unitOfWorkConfigurator = unitOfWorkConfigurator;
        }

        public IQueryable<ImportExportTranslation> Get()
        {
            // Limitation in Linq to SQL. Not possible to use custom complex type as returned value.
            // - instead we must use anonymous type
            var items = _itemService.Get().Select(x => new { ExternalId = x.ExternalId, InternalId = x.InternalId });
            var allItemTranslations = _itemTranslationService.Get()
                                                             .Select(x => new 
                                                                   { 
                                                                         ItemInternalId = x.ItemInternalId, 
                                                                         CultureCode = x.TranslationEntry.CultureCode, 
                                                                         Translation = x.TranslationEntry.Translation
                                                                   });

            // ToLookup loads every projected translation into memory, grouped by ItemInternalId,
            // so each item below finds its translations without another query.
            var allTranslations = allItemTranslations.ToLookup(x => x.ItemInternalId);
            
            // AsEnumerable switches to in-memory evaluation so reflection can run per item; the
            // returned IQueryable wraps that in-memory sequence, so Count and GetMany enumerate
            // the whole list.
            return items.AsEnumerable()
                        .Select(item =>
                                {
                                    var result = new ImportExportTranslation { Id = item.ExternalId };

                                    // Items with no translations still yield a record carrying
                                    // only the Id.
                                    if (allTranslations.Contains(item.InternalId))
                                    {
                                        var propertyInfos = result.GetType().GetProperties().ToDictionary(x => x.Name, x => x);
                                        foreach (var translation in allTranslations[item.InternalId])
                                        {
                                            // A culture code such as "en-US" becomes "enUS";
                                            // translations whose culture has no matching property
                                            // are skipped, and if an item has two translations for
                                            // one culture, the later one in the lookup overwrites
                                            // the earlier.
                                            var propertyName = GetPropertyNameFromCultureCode(translation.CultureCode);
                                            if (propertyInfos.ContainsKey(propertyName))
                                            {
                                                propertyInfos[propertyName].SetValue(result, translation.Translation);
                                            }
                                        }
                                    }
                                    return result;
                                })
                        .AsQueryable();
        }

        public IReadOnlyCollection<ImportExportTranslation> GetMany()
        {
            var result = new List<ImportExportTranslation>();
            result.AddRange(Get());
            return new ReadOnlyCollection<ImportExportTranslation>(result);
        }

        public int Count()
        {
            return Get().Count();
        }

        /// <summary>
        /// Reads only external ids from items, without touching translations.
        /// </summary>
        public string[] GetIds()
        {
            return _itemService.Get().Select(x => x.ExternalId).ToArray();
        }

        public void Add(ImportExportTranslation item)
        {
            TransformApplyMany(new[] { item });
        }

        public bool Update(ImportExportTranslation item, string id)
        {
            // The target item comes from item.Id via the id store, and the result is always true
            // because TransformApplyMany returns nothing else.
            return TransformApplyMany(new ImportExportTranslation[] { item });
        }

        public void AddMany(IReadOnlyCollection<ImportExportTranslation> entities)
        {
            TransformApplyMany(entities);
        }

        public void UpdateMany(IReadOnlyCollection<ImportExportTranslation> entities)
        {
            TransformApplyMany(entities);
        }

        /// <summary>
        /// Resolves store item ids once for the whole batch, so items and existing translations are
        /// loaded in two queries before each record's culture properties are compared with what is
        /// stored.
        /// </summary>
        private bool TransformApplyMany(IReadOnlyCollection<ImportExportTranslation> entities)
        {
            var itemIds = new HashSet<string>(entities.Select(x => _itemIdStore.GetItemId(x.Id)));

            // The items fetched here supply the Item objects that are later handed to
            // AddOrUpdateMany.
            var items = _itemService.Get()
                                    .Filter(itemIds, x => itemIds.Contains(x.Id), x => x, x => itemIds.Contains(x.Id))
                                    .ToArray();
            // Existing translations are reduced to id, item id, culture and text, then grouped by
            // ItemId so each record finds its own.
            var itemTranslations = _itemTranslationService.Get()
                                                          .Filter(itemIds, x => itemIds.Contains(x.ItemId), x => new { x.Id, x.ItemId, x.TranslationEntry.CultureCode, x.TranslationEntry.Translation }, x => itemIds.Contains(x.ItemId))
                                                          .ToLookup(x => x.ItemId);

            // Pending writes grouped by culture code, each entry pairing the target item with its
            // new text, so that one AddOrUpdateMany call per culture can follow.
            var itemTranslationsToUpdate = new Dictionary<string, List<(Item Item, string TranslationText)>>();

            // Only deletions happen inside this unit of work; additions and updates wait until it
            // has closed.
            using (_unitOfWorkConfigurator.BeginUnitOfWork("ImportExportTranslationService.TransformApplyMany-Delete"))
            {
                foreach (var item in entities)
                {
                    var storeItemId = _itemIdStore.GetItemId(item.Id);
                    // A record whose store id has no translations gets an empty group, so every
                    // culture it carries counts as new.
                    var itemTranslationsById = itemTranslations[storeItemId].ToLookup(x => x.CultureCode);
                    // All public properties besides Id and IsDeleted are treated as culture
                    // columns, and their values are compared through ToString.
                    foreach (var property in item.GetType().GetProperties().Where(x => x.Name != "Id" && x.Name != "IsDeleted"))
                    {
                        // For example, "deDE" gives "de-DE".
                        var cultureCode = GetCultureCodeFromPropertyName(property.Name);
                        var translation = property.GetValue(item);
                        // An empty or null value removes every stored translation for that
                        // culture, so deDE = "" with an existing de-DE text deletes it; an empty
                        // value with nothing stored does nothing.
                        if (string.IsNullOrEmpty(translation?.ToString()) && itemTranslationsById.Contains(cultureCode))
                        {
                            foreach (var itemTranslation in itemTranslationsById[cultureCode])
                            {
                                _itemTranslationService.Delete(itemTranslation.Id);
                            }
                        }
                        else if (!string.IsNullOrEmpty(translation?.ToString())
                                 && (!itemTranslationsById.Contains(cultureCode)
                                   || itemTranslationsById.Contains(cultureCode)
                                      && itemTranslationsById[cultureCode].FirstOrDefault()?.Translation != translation.ToString()))
                        {
                            if (!itemTranslationsToUpdate.ContainsKey(cultureCode))
                            {
                                itemTranslationsToUpdate.Add(cultureCode, new List<(Item Item, string TranslationText)>());
                            }

                            // First throws InvalidOperationException if the store id was not among
                            // the loaded items.
                            itemTranslationsToUpdate[cultureCode].Add((items.First(x => x.Id == storeItemId), translation.ToString()));
                        }
                    }
                }
            }

            if (itemTranslationsToUpdate.Any())
            {
                foreach (var item in itemTranslationsToUpdate)
                {
                    // Each culture gets its own unit of work, named with its culture code, so the
                    // writes for one culture are grouped together.
                    using (_unitOfWorkConfigurator.BeginUnitOfWork($"ImportExportTranslationService.TransformApplyMany-AddUpdate-{item.Key}"))
                    {
                        _itemTranslationService.AddOrUpdateMany(item.Key, item.Value);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Removes every hyphen, so "en-US" gives "enUS"; null stays null.
        /// </summary>
        private static string GetPropertyNameFromCultureCode(string cultureCode)
        {
            return cultureCode?.Replace("-", "");
        }

        private static string GetCultureCodeFromPropertyName(string name)
        {
            // Inserts a hyphen after the first two characters: "enUS" gives "en-US", and a
            // two-letter name such as "fr" gives "fr-".
            return new string(name.Take(2).Concat("-").Concat(name.Skip(2)).ToArray());
        }

        public bool Delete(string id)
        {
            // The id is treated as a record Id and resolved through the id store, as on every
            // delete path.
            DeleteForExternalIds(new []{ id });
            return true;
        }

        public bool Delete(ImportExportTranslation instance)
        {
            DeleteMany(new[] { instance });
            return true;
        }

        public void DeleteMany(IReadOnlyCollection<ImportExportTranslation> entities)
        {
            DeleteForExternalIds(entities.Select(x => x.Id).ToArray());
        }

        private void DeleteForExternalIds(IReadOnlyCollection<string> itemExternalIds)
        {
            // Removes all translations, in any culture, of the resolved items in one unit of work;
            // the translation service must also implement IManyEntitiesService<ItemTranslation>,
            // otherwise the cast throws InvalidCastException.
            var itemIds = new HashSet<string>(itemExternalIds.Select(_itemIdStore.GetItemId));
            var targetEntities = _itemTranslationService.Get()
                                             .Filter(itemIds, x => itemIds.Contains(x.ItemId), x => x, x => itemIds.Contains(x.ItemId))
                                             .ToArray();
            using (_unitOfWorkConfigurator.BeginUnitOfWork("ImportExportTranslationService.DeleteMany"))
            {
                ((IManyEntitiesService<ItemTranslation>)_itemTranslationService).DeleteMany(targetEntities);
            }
        }

        public ImportExportTranslation SetupInstance(IImportedInstance importedInstance)
        {
            // Wraps the single instance in a one-element batch and reads its only value.
            return SetupManyInstances(new[] { importedInstance }).Single().Value;
        }

        public IDictionary<IImportedInstance, ImportExportTranslation> SetupManyInstances(IReadOnlyCollection<IImportedInstance> instances)
        {
           // Each imported Instance is cast directly with no conversion: an instance that is not
           // an ImportExportTranslation throws InvalidCastException, and a repeated instance
           // throws ArgumentException in ToDictionary.
           return instances.ToDictionary(x => x, x => (ImportExportTranslation)x.Instance);
        }
    }
}
