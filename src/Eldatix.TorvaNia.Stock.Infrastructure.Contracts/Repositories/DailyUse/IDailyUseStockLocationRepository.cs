using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse
{
    /// <summary>
    /// Implemented by DailyUseStockLocationDbRepository.
    /// </summary>
    public interface IDailyUseStockLocationRepository : IEntityRepository<DailyUseStockLocation>, IFindSupportRepository<DailyUseStockLocation>, ICustomerDeletable
    {
    }
}
