/*
 * Converts between a tree of ItemCategory objects and flat import/export rows that each hold up to
 * ten level names. On export, ItemCategoriesToExport walks each root depth-first through
 * ReadNextLevel. ReadNextLevel records the name at each depth in a CategoryContext and adds one
 * row per leaf through CreateIECategory. On import, CreateMissingCategories is called with one
 * level number at a time and uses CategoryNames and FindParents to find each row's parent path
 * among existing categories. ExportToItemCategories builds a new chain of categories from a single
 * row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;

namespace Eldatix.TorvaNia.Stock.Services.Helpers
{
    internal class OwnCategoryConverter
    {
        public static IEnumerable<ImportExportItemOwnCategory> ItemCategoriesToExport(IEnumerable<ItemCategory> itemCategories)
        {
            int level = 1;
            List<ImportExportItemOwnCategory> exportList = new List<ImportExportItemOwnCategory>();

            foreach (var itemCategory in itemCategories)
            {
                // Each root gets a new context so that one root's names stay out of the next
                // root's rows. ExportList is shared, so every row lands in exportList.
                CategoryContext context = new CategoryContext
                {
                    ExportList = exportList
                };

                context.Values[level] = itemCategory.Name;
                ReadNextLevel(itemCategory, context, level + 1);
            }

            return exportList;
        }

        /// <summary>
        /// level is the depth of the children about to be read; keys start at 1, which matches
        /// CategoryTreeItem, and go up to CategoryTreeItem10. Values can still hold deeper names
        /// from an earlier sibling branch, and passing level - 1, the leaf's own depth, cuts them
        /// off. Example: root A with children B (which has child C) and D gives rows A,B,C and then
        /// A,D, even though Values[3] still holds C.
        /// </summary>
        private static void ReadNextLevel(ItemCategory itemCategory, CategoryContext context, int level)
        {
            // A null Children makes the comparison null, which counts as false, so the category is
            // treated as a leaf.
            if (itemCategory != null && itemCategory.Children?.Count() > 0)
            {
                foreach (var itemCategoryChild in itemCategory.Children)
                {
                    context.Values[level] = itemCategoryChild.Name;
                    ReadNextLevel(itemCategoryChild, context, level + 1);
                }
            }
            else
            {
                context.ExportList.Add(CreateIECategory(context, level - 1));
            }
        }

        /// <summary>
        /// Returns the ten level names with trailing null or whitespace entries removed, while
        /// blanks between filled levels stay. Example: A, blank, C, then seven blanks gives [A,
        /// blank, C].
        /// </summary>
        public static List<string> CategoryNames(ImportExportItemOwnCategory entity)
        {
            var categories = new List<string>() { entity.CategoryTreeItem, entity.CategoryTreeItem2, entity.CategoryTreeItem3, entity.CategoryTreeItem4, entity.CategoryTreeItem5, entity.CategoryTreeItem6, entity.CategoryTreeItem7, entity.CategoryTreeItem8, entity.CategoryTreeItem9, entity.CategoryTreeItem10 };
            
            while(categories.Count() > 0 && string.IsNullOrWhiteSpace(categories.Last()))
                categories.RemoveAt(categories.Count() - 1);

            return categories;
        }

        /// <summary>
        /// Returns the categories to create for one level, counted from 0 at the top. Level 0
        /// yields each top-level name that no existing root uses, once per name. Levels 1 to 9 look
        /// up the row's parent path in existingCategories, so the levels above must already be
        /// stored there with their Id values. Any other levelNo yields an empty array.
        /// </summary>
        public static ItemCategory[] CreateMissingCategories(IReadOnlyCollection<ImportExportItemOwnCategory> entities, List<ItemCategory> existingCategories, int levelNo)
        {
            if (levelNo == 0)
            {
                return entities
                    .Where(x => !existingCategories.Any(e => e.ParentId == null && e.Name == x.CategoryTreeItem))
                    .Select(x => x.CategoryTreeItem).Distinct()
                    .Select(x => new ItemCategory { Name = x }).ToArray();
            }
            else
            {
                var itemCategories = new List<ItemCategory>();
                if (levelNo > 0 && levelNo < 10)
                {
                    // Level n reads CategoryTreeItem{n+1}, so levelNo 1 reads CategoryTreeItem2.
                    // The top level's property has no number, which is why level 0 is handled on
                    // its own.
                    var property = typeof(ImportExportItemOwnCategory).GetProperty($"{"CategoryTreeItem"}{levelNo + 1}");

                    foreach (var entity in entities.Where(x => !string.IsNullOrWhiteSpace(property.GetValue(x)?.ToString())).ToArray())
                    {
                        var parents = FindParents(CategoryNames(entity).Take(levelNo).ToArray(), existingCategories);
                        var ids = parents.Select(x => x.Item1);
                        var propertyValue = property.GetValue(entity).ToString();

                        // A name is skipped if any matching parent already has a child with that
                        // name, or if it was already queued in this call under the same first
                        // parent. Rows that share a path therefore create it once, attached to the
                        // first matching parent.
                        if (!existingCategories.Any(x => ids.Contains(x.ParentId) && x.Name == propertyValue)
                            && !itemCategories.Exists(x => x.Name == propertyValue && x.ParentId == parents[0].Item1))
                        {
                            itemCategories.Add(new ItemCategory
                            {
                                Name = propertyValue,
                                ParentId = parents[0].Item1,
                                ParentInternalId = parents[0].Item2
                            });
                        }
                    }
                }

                return itemCategories.ToArray();
            }
        }

        /// <summary>
        /// Walks the names from the top and, at each step, keeps the existing categories with that
        /// name whose parent matched at the step before; the first step matches only roots. Returns
        /// the Id and InternalId of every match at the last step, which can be several when names
        /// repeat. Returns an empty array if no names are given or a step finds nothing.
        /// </summary>
        private static (string, int)[] FindParents(string[] categoryTreeNames, List<ItemCategory> existingCategories)
        {
            string[] ids = null;
            var parents = Array.Empty<(string, int)>();

            for (int i = 0; i < categoryTreeNames.Length; i++)
            {
                parents = existingCategories.Where(x => (ids == null && x.ParentId == null) || ids?.Contains(x.ParentId) == true)
                                            .Where(x => x.Name == categoryTreeNames[i])
                                            .Select(x => (x.Id, x.InternalId))
                                            .ToArray();
                ids = parents.Select(x => x.Item1).ToArray();
            }

            return parents;
        }

        /// <summary>
        /// Builds a new chain in which each level is the only child of the one before, and returns
        /// the root. Blank levels are skipped rather than ending the chain: if level 2 is blank and
        /// level 3 is filled, level 3 becomes the root's direct child.
        /// </summary>
        public static ItemCategory ExportToItemCategories(ImportExportItemOwnCategory importExportCategory)
        {
            ItemCategory itemCategory = new ItemCategory
            {
                Name = importExportCategory.CategoryTreeItem,
            };

            ItemCategory child = itemCategory;

            if (!string.IsNullOrWhiteSpace(importExportCategory.CategoryTreeItem2))
            {
                child = AddChildCategory(child, importExportCategory.CategoryTreeItem2);
            }
            if (!string.IsNullOrWhiteSpace(importExportCategory.CategoryTreeItem3))
            {
                child = AddChildCategory(child, importExportCategory.CategoryTreeItem3);
            }
            if (!string.IsNullOrWhiteSpace(importExportCategory.CategoryTreeItem4))
            {
                child = AddChildCategory(child, importExportCategory.CategoryTreeItem4);
            }
            if (!string.IsNullOrWhiteSpace(importExportCategory.CategoryTreeItem5))
            {
                child = AddChildCategory(child, importExportCategory.CategoryTreeItem5);
            }
            if (!string.IsNullOrWhiteSpace(importExportCategory.CategoryTreeItem6))
            {
                child = AddChildCategory(child, importExportCategory.CategoryTreeItem6);
            }
            if (!string.IsNullOrWhiteSpace(importExportCategory.CategoryTreeItem7))
            {
                child = AddChildCategory(child, importExportCategory.CategoryTreeItem7);
            }
            if (!string.IsNullOrWhiteSpace(importExportCategory.CategoryTreeItem8))
            {
                child = AddChildCategory(child, importExportCategory.CategoryTreeItem8);
            }
            if (!string.IsNullOrWhiteSpace(importExportCategory.CategoryTreeItem9))
            {
                child = AddChildCategory(child, importExportCategory.CategoryTreeItem9);
            }
            if (!string.IsNullOrWhiteSpace(importExportCategory.CategoryTreeItem10))
            {
                AddChildCategory(child, importExportCategory.CategoryTreeItem10);
            }
            return itemCategory;
        }

        /// <summary>
        /// Replaces any existing Children with a one-element array holding the new category, which
        /// points back to its parent. Returns that child so the caller can keep descending.
        /// </summary>
        private static ItemCategory AddChildCategory(ItemCategory parentCategory, string childName)
        {
            parentCategory.Children = new[]
            {
                new ItemCategory
                {
                    Parent = parentCategory,
                    Name = childName
                }
            };

            return parentCategory.Children.First();
        }

        /// <summary>
        /// Fills the ten fields in order from Values and stops at the first missing key or once i
        /// passes level. i advances only when a value is taken, so every field after that point is
        /// null. Each row gets a new GUID as its Id.
        /// </summary>
        private static ImportExportItemOwnCategory CreateIECategory(CategoryContext context, int level)
        {
            int i = 1;
            return new ImportExportItemOwnCategory()
            {
                Id = Guid.NewGuid().ToString(),
                CategoryTreeItem = context.Values.ContainsKey(i) && level >= i ? context.Values[i++] : null,
                CategoryTreeItem2 = context.Values.ContainsKey(i) && level >= i ? context.Values[i++] : null,
                CategoryTreeItem3 = context.Values.ContainsKey(i) && level >= i ? context.Values[i++] : null,
                CategoryTreeItem4 = context.Values.ContainsKey(i) && level >= i ? context.Values[i++] : null,
                CategoryTreeItem5 = context.Values.ContainsKey(i) && level >= i ? context.Values[i++] : null,
                CategoryTreeItem6 = context.Values.ContainsKey(i) && level >= i ? context.Values[i++] : null,
                CategoryTreeItem7 = context.Values.ContainsKey(i) && level >= i ? context.Values[i++] : null,
                CategoryTreeItem8 = context.Values.ContainsKey(i) && level >= i ? context.Values[i++] : null,
                CategoryTreeItem9 = context.Values.ContainsKey(i) && level >= i ? context.Values[i++] : null,
                CategoryTreeItem10 = context.Values.ContainsKey(i) && level >= i ? context.Values[i++] : null,
            };
        }
    }

    internal class CategoryContext
    {
        public CategoryContext()
        {
            Values = new Dictionary<int, string>();
        }

        public Dictionary<int, string> Values { get; }
        public string SetID { get; set; }

        public List<ImportExportItemOwnCategory> ExportList { get; set; }

    }
}
