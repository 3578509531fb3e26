using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation
{
    /// <summary>
    /// Validates a goods receipt against the item action it belongs to.
    /// </summary>
    public interface IGoodsReceivedValidationService : IDailyUseOperationValidationService<GoodsReceived>
    {
    }
}
