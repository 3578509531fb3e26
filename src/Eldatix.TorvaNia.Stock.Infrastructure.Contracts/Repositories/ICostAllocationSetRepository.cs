using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by CostAllocationSetDbRepository.
    /// </summary>
    public interface ICostAllocationSetRepository : IEntityRepository<CostAllocationSet>, IFindSupportRepository<CostAllocationSet>, ICustomerDeletable
    {
    }
}
