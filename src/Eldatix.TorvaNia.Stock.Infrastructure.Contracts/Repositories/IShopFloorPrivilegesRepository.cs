using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by ShopFloorPrivilegesDbRepository.
    /// </summary>
    public interface IShopFloorPrivilegesRepository : IEntityRepository<ShopFloorPrivileges>, IFindSupportRepository<ShopFloorPrivileges>, ICustomerDeletable
    {
    }
}
