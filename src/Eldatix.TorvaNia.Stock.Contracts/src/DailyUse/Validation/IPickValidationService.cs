/*
 * Validation for picks beyond the generic entity checks. It covers adding a pick on a device, with
 * a nullable item quantity sum and a transaction id, and fetching item pick info.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation
{
	public interface IPickValidationService
		: IEntityValidationService<Pick>
	{
		EntityValidationResult ValidateBeforeAdd(string deviceId, Pick entity, int? itemQuantitySum, string transactionId);

		EntityValidationResult ValidateBeforeGetItemPicksInfo(string deviceId, PickInfoParameter parameter);
    }
}
