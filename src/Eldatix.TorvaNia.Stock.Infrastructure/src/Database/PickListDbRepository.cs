namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
    using System.Data.Entity;
    using System.Linq.Expressions;
    using Contracts.Repositories;
    using Domain.Model;
    using Eldatix.TorvaNia.Infrastructure;
    using Eldatix.TorvaNia.Infrastructure.Tracking;

    /// <summary>
    /// The pick list db repository.
    /// </summary>
    public class PickListDbRepository : ChangeTrackingEntityDbRepository<PickList>, IPickListRepository
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PickListDbRepository"/> class.
        /// </summary>
        /// <param name="dbContext">
        /// The db context.
        /// </param>
        public PickListDbRepository(DbContext dbContext)
            : base(dbContext)
        {
        }
    }
}
