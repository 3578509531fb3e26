/*
 * Maps StockAcl rows to Stock.StockAcl, each tied to one Stock through InternalStockId and
 * carrying a required StockId string of up to 50 characters.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class StockAclMap : EntityTypeConfiguration<StockAcl>
    {
        public StockAclMap()
        {
            this.ConfigureAsAclSyncEntity();

            this.Property(x => x.StockId)
                .IsRequired()
                .HasMaxLength(50);
            // No cascade setting is given here, so delete behaviour follows the model's
            // conventions.
            this.HasRequired(x => x.Stock)
                .WithMany(x => x.Acl)
                .HasForeignKey(x => x.InternalStockId);

            this.ToTable("StockAcl", "Stock");
        }
    }
}
