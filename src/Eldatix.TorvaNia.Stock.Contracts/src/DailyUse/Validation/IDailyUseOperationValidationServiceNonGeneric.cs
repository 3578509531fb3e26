using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation
{
    /// <summary>
    /// The add-validation shared by every daily-use operation, for the operation base type.
    /// </summary>
    public interface IDailyUseOperationValidationService : IDailyUseOperationValidationService<DailyUseOperationEntity>
    {
    }
}
