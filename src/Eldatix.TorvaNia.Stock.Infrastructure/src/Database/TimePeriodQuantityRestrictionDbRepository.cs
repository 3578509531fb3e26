/*
 * Repository for time-period quantity restrictions with no logic of its own; all behavior comes
 * from the change-tracking base repository.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
    public class TimePeriodQuantityRestrictionDbRepository : ChangeTrackingEntityDbRepository<TimePeriodQuantityRestriction>, ITimePeriodQuantityRestrictionRepository
    {
        public TimePeriodQuantityRestrictionDbRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }
}
