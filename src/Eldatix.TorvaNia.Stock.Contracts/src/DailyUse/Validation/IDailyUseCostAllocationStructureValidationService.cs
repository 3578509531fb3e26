/*
 * Validates a request for the values of one cost allocation level, given the user name, role,
 * previously chosen ids and an item.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation
{
	public interface IDailyUseCostAllocationStructureValidationService
	{
		EntityValidationResult OnGetValuesForLevel(string userName, string role, string levelId, string[] previousIds, string itemId);
	}
}
