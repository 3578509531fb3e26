/*
 * Maps item access-control entries to Stock.ItemAcl using the ACL variant of the sync-entity
 * setup, and links each entry to one required item through the InternalItemId foreign key.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class ItemAclMap : EntityTypeConfiguration<ItemAcl>
    {
        public ItemAclMap()
        {
            this.ConfigureAsAclSyncEntity();

            this.Property(x => x.ItemId).IsRequired().HasMaxLength(50);
            this.HasRequired(x => x.Item).WithMany(y => y.Acl).HasForeignKey(x => x.InternalItemId);

            ToTable("ItemAcl", "Stock");
        }
    }
}
