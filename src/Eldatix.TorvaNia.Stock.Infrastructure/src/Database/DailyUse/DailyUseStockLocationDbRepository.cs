/*
 * Repository for daily-use stock locations. All of its behavior is inherited from
 * DailyUseDeletableEntityDbRepository.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database.DailyUse
{
    public class DailyUseStockLocationDbRepository
        : DailyUseDeletableEntityDbRepository<DailyUseStockLocation>, IDailyUseStockLocationRepository
    {
        /// <summary>
        /// Only forwards the context to the base class.
        /// </summary>
        public DailyUseStockLocationDbRepository(System.Data.Entity.DbContext dbContext) : base(dbContext)
        {
        }
    }
}
