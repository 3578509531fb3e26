/*
 * Validates own-category import/export rows before add, update, delete and get. Add and update
 * look only at the row itself: its tree item must not be blank, and its category name path may
 * have a blank level only at the end. Delete first confirms the row exists in the own-category
 * store and passes the add/update rule. It then resolves the row's category id by walking the name
 * path level by level, and gathers that category's descendants. One item query covers all of these
 * categories, and the row is rejected if any item sits in the category or below it.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation.ImportExport;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using System;
using Eldatix.TorvaNia.Stock.Services.Helpers;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public class ImportExportItemOwnCategoryValidationService : EntityValidationServiceBase, IImportExportItemOwnCategoryValidationService, IManyEntitiesValidationService<ImportExportItemOwnCategory>
    {
        private readonly IItemCategoryRepository _itemCategoryRepository;
        private readonly IItemRepository _itemRepository;
        private readonly IItemOwnCategoryStore _ownCategoryStore;

        public ImportExportItemOwnCategoryValidationService(
            IItemCategoryRepository itemCategoryRepository,
            IItemRepository itemRepository,
            IItemOwnCategoryStore ownCategoryStore,
            StockEventSource log
        )
        {
            _itemCategoryRepository = itemCategoryRepository;
            _itemRepository = itemRepository;
            _ownCategoryStore = ownCategoryStore;
        }

        public EntityValidationResult ValidateBeforeAdd(ImportExportItemOwnCategory entity)
        {
            return ValidateMany(new[] { entity }).Single().Value;
        }

        public IDictionary<ImportExportItemOwnCategory, EntityValidationResult> ValidateBeforeAddMany(IReadOnlyCollection<ImportExportItemOwnCategory> entities)
        {
            return ValidateMany(entities);
        }

        /// <summary>
        /// The id argument plays no part; an update is checked exactly like an add.
        /// </summary>
        public EntityValidationResult ValidateBeforeUpdate(string id, ImportExportItemOwnCategory entity)
        {
            return ValidateMany(new[] { entity }).Single().Value;
        }

        public IDictionary<ImportExportItemOwnCategory, EntityValidationResult> ValidateBeforeUpdateMany(IReadOnlyCollection<ImportExportItemOwnCategory> entities)
        {
            return ValidateMany(entities);
        }

        private IDictionary<ImportExportItemOwnCategory, EntityValidationResult> ValidateMany(IReadOnlyCollection<ImportExportItemOwnCategory> entities)
        {
            // Checks one row without any store or repository access, so it is also reused by the
            // delete path.
            EntityValidationResult Validate(ImportExportItemOwnCategory entity)
            {
                var categoryTreeCategoryName = entity.CategoryTreeItem;
                if (string.IsNullOrWhiteSpace(categoryTreeCategoryName))
                    return Critical("CategoryNotFound");

                var fullCategoryName = OwnCategoryConverter.CategoryNames(entity);
                // A blank name is allowed only as the last level. For ["A", "", "C"] the index is
                // 1, which is below 2, so the row is rejected; for ["A", "B", ""] the index is 2,
                // which is not below 2, so it passes.
                int parentNameIndex = fullCategoryName.FindIndex(x => string.IsNullOrWhiteSpace(x));
                if ((parentNameIndex > -1) && (parentNameIndex < fullCategoryName.Count() - 1))
                    return Critical("CategoryNotFound");

                return Ok();
            }

            // A null or empty input yields an empty result rather than throwing.
            if (!(entities?.Any() ?? false))
                return new Dictionary<ImportExportItemOwnCategory, EntityValidationResult>();

            // Rows become dictionary keys, so duplicate rows in the input make ToDictionary throw.
            var validationResults = entities.ToDictionary(
                x => x,
                x => Validate(x)
            );

            return validationResults;
        }

        public EntityValidationResult ValidateBeforeDelete(string id)
        {
            // An id unknown to the store fails at once, before any category or item check runs.
            var entity = _ownCategoryStore.GetById(id);
            if (entity == null)
                return Critical("NotFound");

            return ValidateDeleteMany(new[] { entity }).Single().Value;
        }

        public IDictionary<ImportExportItemOwnCategory, EntityValidationResult> ValidateBeforeDeleteMany(IReadOnlyCollection<ImportExportItemOwnCategory> entities)
        {
            return ValidateDeleteMany(entities);
        }

        private IDictionary<ImportExportItemOwnCategory, EntityValidationResult> ValidateDeleteMany(IReadOnlyCollection<ImportExportItemOwnCategory> entities)
        {
            if (!(entities?.Any() ?? false))
                return new Dictionary<ImportExportItemOwnCategory, EntityValidationResult>();

            // Maps each row's Id to its resolved category id; only rows that pass the first pass
            // reach the Add below.
            var parentIds = new Dictionary<string, string>();
            var validationResults = entities.ToDictionary(
                x => x,
                entity =>
                {
                    var entityInDatabase = entity != null ? _ownCategoryStore.GetById(entity.Id) : null;
                    if (entityInDatabase == null)
                        return Critical("NotFound");

                    var validationResult = ValidateMany(new[] { entity }).Single().Value;
                    if (validationResult.IsCritical)
                        return validationResult;

                    // Starting from null, each name is looked up under the previous level's id.
                    // For ["A", "B"], "A" is resolved at the root and "B" under A's id, so
                    // parentId ends as B's own id.
                    string parentId = null;
                    var fullCategoryName = Helpers.OwnCategoryConverter.CategoryNames(entity);
                    foreach (var categoryName in fullCategoryName)
                    {
                        string categoryId = _ownCategoryStore.GetIdByName(categoryName, parentId);
                        if (categoryId == null)
                            return Critical("CategoryNotFound");

                        parentId = categoryId;
                    }

                    // Dictionary.Add throws if two rows share an Id.
                    parentIds.Add(entity.Id, parentId);
                    return Ok();
                });

            // Any failure returns the first-pass results as they are, and the item lookup is
            // skipped.
            if (validationResults.Any(x => x.Value.IsCritical))
                return validationResults;

            var ids = new HashSet<string>(parentIds.Values.Distinct());

            var categoryDescendantIds = new Dictionary<string, string[]>();
            foreach (var id in ids)
                categoryDescendantIds.Add(id, _ownCategoryStore.GetDescendantIds(id));

            // Merging resolved ids with all their descendants lets one item query serve every row.
            ids = new HashSet<string>(ids.Concat(categoryDescendantIds.SelectMany(x => x.Value)));

            // Grouping by CategoryId gives a lookup whose indexer returns an empty sequence for a
            // category with no items.
            var relatedItems = _itemRepository.Get().Filter(ids, x => ids.Contains(x.CategoryId), x => new { x.Id, x.CategoryId }, x => ids.Contains(x.CategoryId))
                .ToLookup(x => x.CategoryId);

            return entities.ToDictionary(
                x => x,
                entity =>
                {
                    string id = parentIds[entity.Id];
                    // Items placed directly in the category block deletion.
                    if (relatedItems[id].Any())
                        return Critical("CannotDeleteCategoryWithItemsAssigned");

                    // Lookup.Contains is true only for categories that have items, so an item
                    // anywhere in the subtree also blocks deletion.
                    if (categoryDescendantIds[id].Any(relatedItems.Contains))
                        return Critical("CannotDeleteCategoryWithItemsAssigned");

                    return Ok();
                });
        }

        /// <summary>
        /// Reads are never restricted.
        /// </summary>
        public EntityValidationResult ValidateBeforeGet(string id)
        {
            return Ok();
        }
    }
}
