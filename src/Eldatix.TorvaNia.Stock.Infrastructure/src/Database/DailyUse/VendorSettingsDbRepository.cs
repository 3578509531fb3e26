/*
 * Repository for vendor settings. All behavior is inherited from EntityDbRepository.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database.DailyUse
{
    /// <summary>
    /// Adds nothing beyond passing the context to the base.
    /// </summary>
    public class VendorSettingsDbRepository : EntityDbRepository<VendorSettings>, IVendorSettingsRepository
    {
        public VendorSettingsDbRepository(System.Data.Entity.DbContext dbContext) : base(dbContext)
        {
        }
    }
}
