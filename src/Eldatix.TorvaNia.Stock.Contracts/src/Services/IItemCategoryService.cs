/*
 * Service for item categories with single and batch operations, plus creation of default
 * categories.
 */
using Eldatix.TorvaNia.Domain.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
	public interface IItemCategoryService : IEntityService<ItemCategory>, IManyEntitiesService<ItemCategory>
	{
		void CreateDefaults();
	}
}
