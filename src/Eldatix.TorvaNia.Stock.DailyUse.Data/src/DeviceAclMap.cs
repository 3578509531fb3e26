/*
 * Maps DeviceAcl rows to the Stock.DeviceAcl table, with a required DeviceId of at most 50
 * characters and a required Device reached through InternalDeviceId and listed in that device's
 * Acl collection.
 */
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class DeviceAclMap : EntityTypeConfiguration<DeviceAcl>
    {
        public DeviceAclMap()
        {
            this.ConfigureAsAclSyncEntity();

            Property(x => x.DeviceId).IsRequired().HasMaxLength(50);

            HasRequired(x => x.Device).WithMany(y => y.Acl).HasForeignKey(x => x.InternalDeviceId);

            ToTable("DeviceAcl", "Stock");
        }
    }
}
