using System.Data.Entity;
using Eldatix.TorvaNia.Synchronization.Tracking;

namespace Eldatix.TorvaNia.Synchronization.DailyUse.Data.Context
{
    /// <summary>
    /// The daily-use database's view of synchronization: the latest change of each entity type per
    /// customer and device, which the device's synchronization reads.
    /// </summary>
    public class SynchronizationDailyUseDbContext : DbContext
    {
        public SynchronizationDailyUseDbContext(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
        }

        public DbSet<LastEntityChange> LastEntityChanges { get; set; }
    }
}
