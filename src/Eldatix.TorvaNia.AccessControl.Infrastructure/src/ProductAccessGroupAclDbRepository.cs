/*
 * Gives product access group ACL records a database repository by binding ProductAccessGroupAcl to
 * the EntityDbRepository base.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts;
using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.AccessControl.Infrastructure.Database
{
    public class ProductAccessGroupAclDbRepository : EntityDbRepository<ProductAccessGroupAcl>, IProductAccessGroupAclRepository
    {
        public ProductAccessGroupAclDbRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }
}
