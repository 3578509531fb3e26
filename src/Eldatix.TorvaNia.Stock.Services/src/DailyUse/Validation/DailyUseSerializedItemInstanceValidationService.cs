/*
 * Validates daily-use serialized item instances only through the generic
 * StockEntityValidationService base and adds no rules of its own. The constructor only hands the
 * instance repository and the stock event source to that base.
 */
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Services.Validation;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Validation
{
    public class DailyUseSerializedItemInstanceValidationService :
        StockEntityValidationService<DailyUseSerializedItemInstance>,
        IDailyUseSerializedItemInstanceValidationService
    {
        public DailyUseSerializedItemInstanceValidationService(
            IDailyUseSerializedItemInstanceRepository repository,
            StockEventSource log) : base(repository, log)
        {
        }
    }
}
