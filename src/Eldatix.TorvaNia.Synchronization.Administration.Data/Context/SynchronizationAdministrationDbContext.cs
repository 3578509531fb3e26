using System.Data.Entity;
using Eldatix.TorvaNia.Synchronization.Tracking;

namespace Eldatix.TorvaNia.Synchronization.Administration.Data.Context
{
    /// <summary>
    /// The administration database's view of synchronization: the latest change of each entity type per
    /// customer and device, which devices are told about on heartbeat.
    /// </summary>
    public class SynchronizationAdministrationDbContext : DbContext
    {
        public SynchronizationAdministrationDbContext(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
        }

        public DbSet<LastEntityChange> LastEntityChanges { get; set; }
    }
}
