/*
 * Repository for device assignments of daily-use items that inherits pending-synchronization
 * flagging and adds an Undelete matching the code entity repository's one.
 */
using System;
using System.Data.Entity;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Security;
using System.Threading;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database.DailyUse
{
    public class DailyUseItemDeviceAssignmentDbRepository : DailyUseChangeSensitiveEntityDbRepository<DailyUseItemDeviceAssignment>,
        IDailyUseItemDeviceAssignmentRepository
    {
        public DailyUseItemDeviceAssignmentDbRepository(DbContext dbContext) : base(dbContext)
        {
        }

        /// <summary>
        /// Loads the entity, stamps user and UTC time, clears IsDeleted and returns the save
        /// result; this method does not itself set PendingSynchronization.
        /// </summary>
        public virtual bool Undelete(string id)
        {
            var entity = Get(id);
            entity.ModifiedBy = Thread.CurrentPrincipal.GetUserName();
            entity.LastModified = DateTimeOffset.UtcNow;
            entity.IsDeleted = false;

            DbContext.Entry(entity).State = EntityState.Modified;
            // Records the loaded Version as the original before bumping it by one, e.g. loaded 7,
            // saved 8.
            DbContext.Entry(entity).OriginalValues["Version"] = entity.Version;
            entity.Version = entity.Version+1;
            return SaveChanges();
        }
    }
}
