using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by TimePeriodQuantityRestrictionDbRepository.
    /// </summary>
    public interface ITimePeriodQuantityRestrictionRepository : IEntityRepository<TimePeriodQuantityRestriction>, IFindSupportRepository<TimePeriodQuantityRestriction>, ICustomerDeletable
    {
    }
}
