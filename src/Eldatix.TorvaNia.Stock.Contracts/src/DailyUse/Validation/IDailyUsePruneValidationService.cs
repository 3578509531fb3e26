/*
 * Validates an item on a device before it is pruned.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation
{
    public interface IDailyUsePruneValidationService
    {
        EntityValidationResult ValidateBeforePrune(string deviceId, string itemId);
    }
}
