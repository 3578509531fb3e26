/*
 * Repository for the settings view. All of its behavior is inherited from EntityDbRepository.
 */
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database.DailyUse
{
    /// <summary>
    /// Implements ISettingsViewRepository, the interface ItemDeviceAssignmentDailyUseDbRepository
    /// reads its consignment setting from.
    /// </summary>
    public class SettingsViewDbRepository : EntityDbRepository<SettingsView>, ISettingsViewRepository
    {
        public SettingsViewDbRepository(System.Data.Entity.DbContext dbContext) : base(dbContext)
        {
        }
    }
}
