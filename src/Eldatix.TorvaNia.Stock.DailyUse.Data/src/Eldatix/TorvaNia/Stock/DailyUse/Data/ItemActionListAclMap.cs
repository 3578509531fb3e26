/*
 * Maps ItemActionListAcl rows to Stock.ItemActionListAcl and links each row to its ItemActionList,
 * which exposes them through its Acl collection.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data
{
    public class ItemActionListAclMap : EntityTypeConfiguration<ItemActionListAcl>
    {
        public ItemActionListAclMap()
        {
            this.ConfigureAsAclSyncEntity();
            // Identity makes the database assign InternalId on insert, so any value set before
            // saving is not used.
            this.Property(t => t.InternalId).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            this.Property(x => x.ItemActionListId).IsRequired().HasMaxLength(150);
            // InternalItemActionListId holds the database link, while ItemActionListId above is a
            // separate required string of up to 150 characters.
            this.HasRequired(x => x.ItemActionList).WithMany(y => y.Acl).HasForeignKey(x => x.InternalItemActionListId);
            this.ToTable("ItemActionListAcl", "Stock");
        }
    }
}
