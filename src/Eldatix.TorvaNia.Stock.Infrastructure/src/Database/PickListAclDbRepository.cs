using System.Data.Entity;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Contracts.Model;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
    /// <summary>
    /// The pick list acl db repository.
    /// </summary>
    public class PickListAclDbRepository : EntityDbRepository<PickListAcl>, IPickListAclRepository
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PickListAclDbRepository"/> class.
        /// </summary>
        /// <param name="dbContext">
        /// The db context.
        /// </param>
        public PickListAclDbRepository(DbContext dbContext)
            : base(dbContext)
        {
        }
    }
}
