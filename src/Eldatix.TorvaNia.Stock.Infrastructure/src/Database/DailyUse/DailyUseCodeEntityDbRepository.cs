/*
 * Repository for daily-use code entities; adds Undelete beside the inherited DeleteAll.
 */
using System;
using System.Data.Entity;
using System.Threading;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database.DailyUse
{
    public class DailyUseCodeEntityDbRepository : DailyUseDeletableEntityDbRepository<DailyUseCodeEntity>,
        IDailyUseCodeEntityRepository
    {
        public DailyUseCodeEntityDbRepository(DbContext dbContext) : base(dbContext)
        {
        }

        /// <summary>
        /// Stamps user and UTC time, clears IsDeleted and returns the save result.
        /// </summary>
        public virtual bool Undelete(string id)
        {
            var entity = Get(id);
            entity.ModifiedBy = Thread.CurrentPrincipal.GetUserName();
            entity.LastModified = DateTimeOffset.UtcNow;
            entity.IsDeleted = false;

            DbContext.Entry(entity).State = EntityState.Modified;
            // Records the loaded Version as the original value before incrementing, so the entity
            // goes out with the next number: loaded 4, stored 5.
            DbContext.Entry(entity).OriginalValues["Version"] = entity.Version;
            entity.Version = entity.Version+1;

            return SaveChanges();
        }
    }
}
