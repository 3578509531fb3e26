/*
 * Maps item categories to Stock.ItemCategory as a tree. Each category may have one parent and many
 * children, linked through ParentInternalId, which is null for top-level categories.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class ItemCategoryMap : EntityTypeConfiguration<ItemCategory>
    {
        public ItemCategoryMap()
        {
            this.ConfigureAsSyncEntity();

            this.Property(x => x.Name).IsRequired().HasMaxLength(100);
            this.Property(x => x.ParentId).HasMaxLength(50).IsOptional();
            this.HasOptional(x => x.Parent).WithMany(y=>y.Children).HasForeignKey(x => x.ParentInternalId);
            
            ToTable("ItemCategory", "Stock");
        }
    }
}
