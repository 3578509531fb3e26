/*
 * Validation for item action lists, adding a parameterless check made before transfer list views
 * are fetched.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation
{
	public interface IItemActionListValidationService
		: IEntityValidationService<ItemActionList>
	{
		EntityValidationResult ValidateBeforeGetTransferListViews();
	}
}
