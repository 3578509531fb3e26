using System.Data.Entity;
using System.Linq.Expressions;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Stock.Contracts.Model;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
    /// <summary>
    /// The shift quantity restriction db repository.
    /// </summary>
    public class ShiftQuantityRestrictionDbRepository : ChangeTrackingEntityDbRepository<ShiftQuantityRestriction>, IShiftQuantityRestrictionRepository
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ShiftQuantityRestrictionDbRepository"/> class.
        /// </summary>
        /// <param name="dbContext">
        /// The db context.
        /// </param>
        public ShiftQuantityRestrictionDbRepository(DbContext dbContext)
            : base(dbContext)
        {
        }
    }
}
