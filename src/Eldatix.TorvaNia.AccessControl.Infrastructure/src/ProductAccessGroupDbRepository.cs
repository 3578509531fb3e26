/*
 * Gives product access groups a database repository by binding ProductAccessGroup to the
 * ChangeTrackingEntityDbRepository base over the given DbContext, with nothing added.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure.Tracking;

namespace Eldatix.TorvaNia.AccessControl.Infrastructure.Database
{
    public class ProductAccessGroupDbRepository : ChangeTrackingEntityDbRepository<ProductAccessGroup>, IProductAccessGroupRepository
    {
        public ProductAccessGroupDbRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }
}
