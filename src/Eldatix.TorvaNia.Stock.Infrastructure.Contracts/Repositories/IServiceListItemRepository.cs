using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented through IAdministrationServiceListItemRepository (ServiceListItemDbRepository).
    /// </summary>
    public interface IServiceListItemRepository : IEntityRepository<ServiceListItem>, IFindSupportRepository<ServiceListItem>, ICustomerDeletable
    {
    }
}
