/*
 * Builds a readable path for a category by walking up its parent chain.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Services.Extensions
{
    public static class ItemCategoryExtensions
    {
        public static string CreateCategoryPath(this ItemCategory category)
        {
            if (category == null)
            {
                return null;
            }

            var valueList = new List<string>();

            // Child comes first: Drill under Tools under Root gives "Drill - Tools - Root"; a null
            // category returns null, not an empty string.
            do
            {
                valueList.Add(category.Name);
                category = category.Parent;
            }
            while (category != null);

            return string.Join(" - ", valueList);
        }
    }
}
