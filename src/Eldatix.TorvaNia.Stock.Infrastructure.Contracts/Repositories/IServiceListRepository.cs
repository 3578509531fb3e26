using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented through IAdministrationServiceListRepository (ServiceListDbRepository).
    /// </summary>
    public interface IServiceListRepository : IEntityRepository<ServiceList>, IFindSupportRepository<ServiceList>, ICustomerDeletable
    {
    }
}
