/*
 * Configures how Entity Framework stores device-information records in the Stock.DeviceInformation
 * table. After the shared sync-entity setup, it caps string column lengths, makes two
 * synchronization timestamps nullable and keeps three members out of the table.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class DeviceInformationMap : EntityTypeConfiguration<DeviceInformation>
    {
        public DeviceInformationMap()
        {
            this.ConfigureAsSyncEntity();

            this.Property(x => x.OperatingSystem).HasMaxLength(100);
            this.Property(x => x.Proxy).HasMaxLength(50);
            this.Property(x => x.MacAddress).HasMaxLength(50);
            this.Property(x => x.ApplicationVersion).HasMaxLength(50);
            this.Property(x => x.RemoteControlInformation).HasMaxLength(100);
            this.Property(x => x.DeviceId).HasMaxLength(50);
            // This property has no facet, so EF conventions alone decide its column type and
            // nullability.
            this.Property(x => x.LatestLastSynchronizedOn);
            this.Property(x => x.SfiChangesLastSynchronizedOn).IsOptional();
            this.Property(x => x.ApChangesLastSynchronizedOn).IsOptional();
            this.Property(x => x.HardwareInfo).HasMaxLength(400);

            // Ignored members get no column, so their values are never loaded from or saved to the
            // table.
            this.Ignore(x => x.LastHeartbeatOn);
            this.Ignore(x => x.LastSfiChangeOn);
            this.Ignore(x => x.IsSynchronizationDelayed);

			ToTable("DeviceInformation", "Stock");
        }
    }
}
