/*
 * Validation for daily use item location assignments, built on the generic entity validation. It
 * adds checks before a move, a delete, and a batch add-or-update.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation
{
	public interface IDailyUseItemLocationAssignmentValidationService
		: IEntityValidationService<DailyUseItemLocationAssignment>
	{
		EntityValidationResult ValidateBeforeMove(string deviceId, string fromAssignmentId, string toItemId, string toLocationId, LocationAssignmentRule locationRule, IEnumerable<string> serialNumbers);
		EntityValidationResult ValidateBeforeDelete(string deviceId, string assignmentId);
		/// <summary>
		/// Results come back keyed by the entity they belong to, not as one combined result.
		/// </summary>
		IDictionary<DailyUseItemLocationAssignment, EntityValidationResult> ValidateBeforeAddOrUpdateMany(DailyUseItemLocationAssignment[] entities);
	}
}
