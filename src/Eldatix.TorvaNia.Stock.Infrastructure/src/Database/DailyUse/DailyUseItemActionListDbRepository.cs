/*
 * Repository for DailyUseItemActionList entities with no logic of its own; it inherits the
 * daily-use DeleteAll that removes rows outright.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database.DailyUse
{
    public class DailyUseItemActionListDbRepository : DailyUseDeletableEntityDbRepository<DailyUseItemActionList>,
        IDailyUseItemActionListRepository
    {
        public DailyUseItemActionListDbRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }
}
