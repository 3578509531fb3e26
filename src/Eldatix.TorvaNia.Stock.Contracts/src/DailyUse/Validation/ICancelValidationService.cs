using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation
{
    /// <summary>
    /// Validates a cancel against the item action it belongs to.
    /// </summary>
    public interface ICancelValidationService : IDailyUseOperationValidationService<Cancel>
    {
    }
}
