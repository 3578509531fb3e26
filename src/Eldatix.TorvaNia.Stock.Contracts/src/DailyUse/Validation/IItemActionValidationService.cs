/*
 * Validation for item actions beyond the generic entity checks. It covers updating from a view,
 * fetching transfer locations for a pick view, and removing an action from a device by id.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation
{
	public interface IItemActionValidationService
		: IEntityValidationService<ItemAction>
	{
		EntityValidationResult ValidateBeforeUpdate(ItemActionView itemActionView);

		EntityValidationResult ValidateBeforeGetLocationsForTransfer(ItemActionForPickView entity);

		EntityValidationResult ValidateBeforeRemoveFromDevice(string id);
	}
}
