namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
    using System.Data.Entity;
    using Eldatix.TorvaNia.Infrastructure;
    using Eldatix.TorvaNia.Infrastructure.Tracking;
    using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
    using Eldatix.TorvaNia.Stock.Contracts.Model;
    using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;

    /// <summary>
    /// The service list db repository.
    /// </summary>
    public class ServiceListDbRepository : ChangeTrackingEntityDbRepository<ServiceList>, IAdministrationServiceListRepository
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceListDbRepository"/> class.
        /// </summary>
        /// <param name="dbContext">
        /// The db context.
        /// </param>
        public ServiceListDbRepository(DbContext dbContext)
            : base(dbContext)
        {
        }

    }
}
