using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by ServiceListItemHistoryDbRepository.
    /// </summary>
    public interface IServiceListItemHistoryRepository : IEntityRepository<ServiceListItemHistory>, IFindSupportRepository<ServiceListItemHistory>, ICustomerDeletable
    {
    }
}
