/*
 * Repository for daily-use storage modules. All of its behavior is inherited from the deletable
 * daily-use base.
 */
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database.DailyUse
{
    public class DailyUseStorageModuleDbRepository :
        DailyUseDeletableEntityDbRepository<DailyUseStorageModule>,
        IDailyUseStorageModuleRepository
    {
        public DailyUseStorageModuleDbRepository(System.Data.Entity.DbContext dbContext) : base(dbContext)
        {
        }
    }
}
