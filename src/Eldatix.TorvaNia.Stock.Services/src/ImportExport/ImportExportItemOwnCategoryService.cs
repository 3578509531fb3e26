/*
 * Imports and exports the item category tree as own-category rows. Export loads all categories and
 * hands only the root ones to OwnCategoryConverter. Every add and update path ends in
 * OnUpdateMany, which calls only AddMany with the categories the converter reports as missing.
 * Deletion maps each row to a stored category id by walking its name path through
 * IItemOwnCategoryStore, which SetupManyInstances fills with the prepared rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Services.Helpers;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public sealed class ImportExportItemOwnCategoryService : IImportExportItemOwnCategoryService
    {
        private readonly IAdministrationItemCategoryService _itemCategoryService;
        private readonly IItemOwnCategoryStore _ownCategoryStore;
        private readonly IUnitOfWorkConfigurator _unitOfWorkConfigurator;

        public ImportExportItemOwnCategoryService(IAdministrationItemCategoryService itemCategoryService, 
            IItemOwnCategoryStore ownCategoryStore, IUnitOfWorkConfigurator unitOfWorkConfigurator)
        {
            _itemCategoryService = itemCategoryService;
            _ownCategoryStore = ownCategoryStore;
            _unitOfWorkConfigurator = unitOfWorkConfigurator;
        }

        public IQueryable<ImportExportItemOwnCategory> Get()
        {
            // ToArray loads every category into memory before filtering, so the Parent check and
            // the conversion run on objects rather than in the store query.
            var items = _itemCategoryService.Get().ToArray()
                .Where(x => x.Parent == null);
            
            return new List<ImportExportItemOwnCategory>(OwnCategoryConverter.ItemCategoriesToExport(items)).AsQueryable();
        }

        public IReadOnlyCollection<ImportExportItemOwnCategory> GetMany()
        {
            var items = new List<ImportExportItemOwnCategory>();
            items.AddRange(Get());

            return new ReadOnlyCollection<ImportExportItemOwnCategory>(items);
        }

        public int Count()
        {
            return Get().Count();
        }

        public string[] GetIds()
        {
            return new string[] {};
        }

        public void Add(ImportExportItemOwnCategory item)
        {
            OnUpdateMany(new[] {item});
        }

        public void AddMany(IReadOnlyCollection<ImportExportItemOwnCategory> entities)
        {
            OnUpdateMany(entities);
        }

        /// <summary>
        /// The id argument is ignored, and the result is true whatever OnUpdateMany does.
        /// </summary>
        public bool Update(ImportExportItemOwnCategory item, string id)
        {
            OnUpdateMany(new[] {item});
            return true;
        }

        public void UpdateMany(IReadOnlyCollection<ImportExportItemOwnCategory> entities)
        {
            OnUpdateMany(entities);
        }

        public void OnUpdateMany(IReadOnlyCollection<ImportExportItemOwnCategory> entities)
        {
            var existingCategories = _itemCategoryService.Get().ToList();

            // Runs exactly ten passes and hands the pass index to the converter. Each pass's new
            // categories are saved in their own unit of work and appended to existingCategories,
            // so later passes see them: a category created in pass 0 is already known in pass 1.
            // Passes that return nothing are skipped; the loop does not stop early.
            for (var i = 0; i < 10; ++i)
            {
                var categories = OwnCategoryConverter.CreateMissingCategories(entities, existingCategories, i);
                if (categories.Any())
                {
                    using (_unitOfWorkConfigurator.BeginUnitOfWork("ImportExportItemOwnCategoryService.UpdateMany-1"))
                    {
                        _itemCategoryService.AddMany(categories);
                    }
                    existingCategories.AddRange(categories);
                }
            }
        }

        public bool Delete(string id)
        {
            return false;
        }

        public bool Delete(ImportExportItemOwnCategory instance)
        {
            DeleteMany(new[] {instance});
            return true;
        }

        public void DeleteMany(IReadOnlyCollection<ImportExportItemOwnCategory> entities)
        {
            // A set, so rows that resolve to the same stored category are deleted once. A row with
            // an empty name path resolves to null, and that null goes into the set.
            var nodeIds = new HashSet<string>();
            foreach (var category in entities)
            {
                nodeIds.Add(GetNodeId(category));
            }

            // Keeps only stored categories whose Id is in the resolved set and materialises them
            // before the unit of work opens.
            var categories = _itemCategoryService.Get().Filter(nodeIds, 
                x=> nodeIds.Contains(x.Id), x => x, x => nodeIds.Contains(x.Id)).ToArray();
            
            using (_unitOfWorkConfigurator.BeginUnitOfWork("ImportExportItemOwnCategoryService.DeleteMany-1"))
            {
                _itemCategoryService.DeleteMany(categories);
            }
        }

        private string GetNodeId(ImportExportItemOwnCategory category)
        {
            // Walks the name path from the root, passing the previous id as scope. For the names
            // Tools, Drills, the first lookup is Tools with null and the second is Drills with the
            // id found for Tools. The last id found is the node id.
            var names = OwnCategoryConverter.CategoryNames(category);
            string id = null;
            foreach (var name in names)
            {
                id = _ownCategoryStore.GetIdByName(name, id);
            }

            return id;
        }

        public ImportExportItemOwnCategory SetupInstance(IImportedInstance importedInstance)
        {
            // Single throws unless exactly one entry comes back, which holds for a single input.
            return SetupManyInstances(new[] {importedInstance}).Single().Value;
        }

        public IDictionary<IImportedInstance, ImportExportItemOwnCategory> SetupManyInstances(IReadOnlyCollection<IImportedInstance> instances)
        {
            // The imported property list is read from the first instance only and then used for
            // every instance. First throws on an empty collection.
            var importedProperties =
                EntityConfigurationHelper.GetImportedProperties(instances.First());

            return instances.ToDictionary(x => x, x =>
            {
                var instance = x.Instance as ImportExportItemOwnCategory;
                var existing = new ImportExportItemOwnCategory();
                var storageCopier = new ObjectCopier(true);
                // Only the imported properties are copied into a fresh object, so nothing from
                // storage is merged in. IsDeleted is then carried over explicitly, and the result
                // is registered in the own-category store.
                storageCopier.CopyProperties(instance, existing, importedProperties);
                existing.IsDeleted = instance.IsDeleted;
                _ownCategoryStore.Add(existing);
                return existing;
            });
        }
    }
}
