/*
 * Resolves item categories for overview queries through the injected category service. One method
 * expands a category id into its own id plus every descendant id, and the other maps ids to names.
 * Both read the full category list from the service on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.Services;

namespace Eldatix.TorvaNia.Stock.Services
{
    public abstract class OverviewServiceBase
    {
        private IItemCategoryService _itemCategoryService;

        public OverviewServiceBase(IItemCategoryService itemCategoryService)
        {
            _itemCategoryService = itemCategoryService;
        }

        protected HashSet<string> GetFilteredItemCategories(
            string categoryId)
        {
            // SingleOrDefault yields null when no category has this id and throws if more than one
            // does.
            var itemCategory = _itemCategoryService.Get()
                .SingleOrDefault(itemCategory => itemCategory.Id == categoryId);

            var filteredItemCategories = new HashSet<string>();
            if (itemCategory != null)
            {
                // For a category C with child D whose child is E, the set becomes {C, D, E}; an
                // unknown id leaves the set empty.
                filteredItemCategories = new HashSet<string>(GetCategoryIds(itemCategory));
            }
            return filteredItemCategories;
        }

        protected IDictionary<string,string> GetCategoriesCache(
            IReadOnlyCollection<string> categoryIds)
        {
            // Ids not found in the service are simply absent from the result, and duplicate
            // category ids in the service would make ToDictionary throw.
            return _itemCategoryService.Get()
                .Where(c => categoryIds.Contains(c.Id))
                .Select(x => new {x.Id, x.Name})
                .ToDictionary(x => x.Id, x => x.Name);
        }

        private static IEnumerable<string> GetCategoryIds(ItemCategory category)
        {
            return new[] { category.Id }.Concat(category.Children.SelectMany(GetCategoryIds));
        }
    }
}
