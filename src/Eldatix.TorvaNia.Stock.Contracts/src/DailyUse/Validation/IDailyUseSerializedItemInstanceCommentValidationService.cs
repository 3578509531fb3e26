/*
 * Validates a comment on a serialized daily use item instance before it is added.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation
{
	public interface IDailyUseSerializedItemInstanceCommentValidationService
	{
		EntityValidationResult ValidateBeforeAdd(DailyUseSerializedItemInstanceComment entity);
	}
}
