using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse
{
    /// <summary>
    /// Implemented by PickCostAllocationDbRepository.
    /// </summary>
    public interface IPickCostAllocationRepository : IEntityRepository<PickCostAllocation>, IFindSupportRepository<PickCostAllocation>, ICustomerDeletable
    {
    }
}
