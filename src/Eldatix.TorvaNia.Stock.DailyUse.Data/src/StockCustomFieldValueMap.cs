/*
 * Maps StockCustomFieldValue to Stock.StockCustomFieldValue: a required text value of up to 400
 * characters that belongs to exactly one Stock and one CustomField.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class StockCustomFieldValueMap : EntityTypeConfiguration<StockCustomFieldValue>
    {
        public StockCustomFieldValueMap()
        {
            this.ConfigureAsSyncEntity();

            this.Property(x => x.Value)
                .IsRequired()
                .HasMaxLength(400);

            // Both relations turn cascade delete off, so a Stock or CustomField that still has
            // values cannot be deleted until those rows are gone.
            this.HasRequired(x => x.Stock)
                .WithMany(x => x.CustomFieldValues)
                .HasForeignKey(x => x.StockInternalId)
                .WillCascadeOnDelete(false);
            this.HasRequired(x => x.CustomField)
                .WithMany(x => x.StockCustomFieldValues)
                .HasForeignKey(x => x.CustomFieldInternalId)
                .WillCascadeOnDelete(false);

            this.ToTable("StockCustomFieldValue", "Stock");
        }
    }
}
