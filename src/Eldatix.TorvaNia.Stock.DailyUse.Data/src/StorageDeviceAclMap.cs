/*
 * Maps StorageDeviceAcl to Stock.StorageDeviceAcl, each tied to one StorageDevice via
 * InternalStorageDeviceId and holding a required StorageDeviceId of up to 50 characters.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class StorageDeviceAclMap : EntityTypeConfiguration<StorageDeviceAcl>
    {
        public StorageDeviceAclMap()
        {
            this.ConfigureAsAclSyncEntity();

            this.Property(x => x.StorageDeviceId)
                .IsRequired()
                .HasMaxLength(50);
            // No WillCascadeOnDelete call here, so delete behaviour is left to conventions.
            this.HasRequired(x => x.StorageDevice)
                .WithMany(x => x.Acl)
                .HasForeignKey(x => x.InternalStorageDeviceId);

            this.ToTable("StorageDeviceAcl", "Stock");
        }
    }
}
