using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by PickListDbRepository.
    /// </summary>
    public interface IPickListRepository : IEntityRepository<PickList>, IFindSupportRepository<PickList>, ICustomerDeletable
    {
    }
}
