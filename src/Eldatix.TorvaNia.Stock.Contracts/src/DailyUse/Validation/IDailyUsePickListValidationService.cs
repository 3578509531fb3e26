/*
 * Validation steps for working with a pick list on a device, one method per stage. The stages are
 * fetching the list, fetching available items for given definition ids, creating the list from
 * items available for pick, picking from it under a transaction id, and getting its summary.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation
{
	public interface IDailyUsePickListValidationService
	{
		EntityValidationResult ValidateBeforeGet(
			string deviceId,
			string pickListId
		);

		EntityValidationResult ValidateBeforeGetAvailableItems(
			string deviceId,
			string pickListId,
			string[] definitionIds
		);

		EntityValidationResult ValidateBeforeCreateList(
			string deviceId,
			string pickListId,
			IReadOnlyCollection<AvailableForPickView> itemsForPick
		);

		EntityValidationResult ValidateBeforePickFromList(
			string deviceId,
			string pickListId,
			string transactionId,
			IReadOnlyCollection<Pick> picks
		);

		EntityValidationResult ValidateBeforeGetSummary(
			string deviceId,
			string pickListId
		);
	}
}
