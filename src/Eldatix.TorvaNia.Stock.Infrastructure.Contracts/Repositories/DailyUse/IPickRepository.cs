using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse
{
    /// <summary>
    /// Implemented by PickDbRepository.
    /// </summary>
    public interface IPickRepository : IEntityRepository<Pick>, IFindSupportRepository<Pick>, ICustomerDeletable
    {
    }
}
