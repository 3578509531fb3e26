/*
 * Extends the item category contract with hierarchy-wide update and delete operations that each
 * take a single ItemCategory.
 */
using Eldatix.TorvaNia.Stock.Contracts.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface IAdministrationItemCategoryService : IItemCategoryService
    {
        void UpdateHierarchy(ItemCategory category);
        void DeleteHierarchy(ItemCategory category);
    }
}
