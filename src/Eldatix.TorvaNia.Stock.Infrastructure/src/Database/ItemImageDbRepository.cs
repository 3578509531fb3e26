/*
 * Persists item images through the change-tracking base repository alone, adding no behaviour of
 * its own.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
    public class ItemImageDbRepository : ChangeTrackingEntityDbRepository<ItemImage>, IItemImageRepository
    {
        public ItemImageDbRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }
}
