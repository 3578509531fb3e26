/*
 * Keeps the item category tree in memory for import/export. The constructor loads each category's
 * Id, Name and ParentId once, and name lookup, descendant listing and path building all search
 * that list. Add and GetById use a separate dictionary of import/export entities keyed by Id. The
 * tree lookups never read that dictionary, so added categories are not found by name or path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public sealed class ItemOwnCategoryStore : IItemOwnCategoryStore
    {
        private readonly IItemCategoryRepository _categoryRepository;
        private IDictionary<string, ImportExportItemOwnCategory> _entityCache = new Dictionary<string, ImportExportItemOwnCategory>();
        private List<CategoryKey> _categories = new List<CategoryKey>();

        public ItemOwnCategoryStore(IItemCategoryRepository repository)
        {
            _categoryRepository = repository;
            Fill();
        }

        public void Add(ImportExportItemOwnCategory entity)
        {
            // An entity without an Id gets a new GUID string, written back onto the entity before
            // caching; an entity with an existing Id replaces the earlier entry.
            if (string.IsNullOrWhiteSpace(entity.Id))
            {
                entity.Id = Guid.NewGuid().ToString();
            }

            _entityCache[entity.Id] = entity;
        }

        public ImportExportItemOwnCategory GetById(string id)
        {
            // A null id throws from Dictionary.ContainsKey; an unknown id gives null.
            if (_entityCache.ContainsKey(id) == false)
            {
                return null;
            }

            return _entityCache[id];
        }

        public string GetIdByName(string name, string parentId)
        {
            // Both name and parent must match, and a null parentId matches categories whose
            // ParentId is null.
            var result = _categories.Where(x => x.Name == name && x.ParentId == parentId).FirstOrDefault();
            return result?.Id;
        }

        public string[] GetDescendantIds(string id)
        {
            // Lists direct children first, then each child's descendants in turn: A with children
            // B and C, where B has child D, gives [B, C, D].
            var childs = _categories.Where(x => x.ParentId == id).Select(x => x.Id);

            return childs
                .Concat(childs.SelectMany(x => GetDescendantIds(x)))
                .ToArray();
        }

        public string[] GetTreeById(string id)
        {
            var list = new List<string>();
            var item = _categories.FirstOrDefault(x => x.Id == id);
            // Climbs ParentId links from the category up to the root, collecting names; reversing
            // puts the root first, e.g. [Tools, Hand, Saws]. An unknown id gives an empty array.
            while (item != null)
            {
                list.Add(item.Name);
                item = _categories.FirstOrDefault(x => x.Id == item.ParentId);
            }
            list.Reverse();

            return list.ToArray();
        }

        void Fill()
        {
            _categories = _categoryRepository.Get()
               .Select(x => new CategoryKey
               {
                   Id = x.Id,
                   Name = x.Name,
                   ParentId = x.ParentId,
               })
               .ToList();
        }

        private class CategoryKey
        {
            public string Name { get; set; }
            public string ParentId { get; set; }
            public string Id { get; set; }
        }
    }
}
