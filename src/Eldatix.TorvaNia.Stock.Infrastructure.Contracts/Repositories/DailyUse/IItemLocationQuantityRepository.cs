using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse
{
    /// <summary>
    /// Implemented by ItemLocationQuantityDbRepository.
    /// </summary>
    public interface IItemLocationQuantityRepository : IEntityRepository<ItemLocationQuantity>, IFindSupportRepository<ItemLocationQuantity>, ICustomerDeletable
    {
    }
}
