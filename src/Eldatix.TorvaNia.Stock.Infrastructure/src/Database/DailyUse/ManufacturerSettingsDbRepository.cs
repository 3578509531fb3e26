/*
 * Repository for manufacturer settings. All behavior is inherited from EntityDbRepository.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database.DailyUse
{
    /// <summary>
    /// Uses the plain entity base, without the deletable daily-use base.
    /// </summary>
    public class ManufacturerSettingsDbRepository :
        EntityDbRepository<ManufacturerSettings>,
        IManufacturerSettingsRepository
    {
        public ManufacturerSettingsDbRepository(System.Data.Entity.DbContext dbContext) : base(dbContext)
        {
        }
    }
}
