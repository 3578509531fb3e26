using System.Data.Entity;
using System.Linq.Expressions;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Contracts.Model;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
    /// <summary>
    /// The service list acl db repository.
    /// </summary>
    public class ServiceListAclDbRepository : EntityDbRepository<ServiceListAcl>, IServiceListAclRepository
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceListAclDbRepository"/> class.
        /// </summary>
        /// <param name="dbContext">
        /// The db context.
        /// </param>
        public ServiceListAclDbRepository(DbContext dbContext)
            : base(dbContext)
        {
        }

    }
}
