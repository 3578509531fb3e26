using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation
{
	/// <summary>
	/// The add, update and delete checks of a daily-use serialized item instance.
	/// </summary>
	public interface IDailyUseSerializedItemInstanceValidationService
		: IEntityValidationService<DailyUseSerializedItemInstance>
	{
	}
}
