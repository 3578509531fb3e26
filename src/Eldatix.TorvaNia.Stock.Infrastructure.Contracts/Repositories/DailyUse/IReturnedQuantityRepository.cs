using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse
{
    /// <summary>
    /// Implemented by ReturnedQuantityDbRepository.
    /// </summary>
    public interface IReturnedQuantityRepository : IEntityRepository<ReturnedQuantity>, IFindSupportRepository<ReturnedQuantity>, ICustomerDeletable
    {
    }
}
