using System.Data.Entity;
using System.Linq.Expressions;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
    /// <summary>
    /// The shop floor privileges db repository.
    /// </summary>
    public class ShopFloorPrivilegesDbRepository : EntityDbRepository<ShopFloorPrivileges>, IShopFloorPrivilegesRepository
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ShopFloorPrivilegesDbRepository"/> class.
        /// </summary>
        /// <param name="dbContext">
        /// The db context.
        /// </param>
        public ShopFloorPrivilegesDbRepository(DbContext dbContext)
            : base(dbContext)
        {
        }
    }
}
