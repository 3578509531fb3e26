using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse
{
    /// <summary>
    /// Implemented by ItemActionQuantitiesRepository.
    /// </summary>
    public interface IItemActionQuantitiesRepository : IEntityRepository<ItemActionQuantity>, IFindSupportRepository<ItemActionQuantity>, ICustomerDeletable
    {
    }
}
