using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by InventoryDbRepository.
    /// </summary>
    public interface IInventoryRepository : IEntityRepository<Inventory>, IFindSupportRepository<Inventory>, ICustomerDeletable
    {
    }
}
