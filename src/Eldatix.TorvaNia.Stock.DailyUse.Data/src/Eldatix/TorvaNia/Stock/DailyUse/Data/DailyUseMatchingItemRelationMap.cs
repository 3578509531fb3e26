/*
 * Maps DailyUseMatchingItemRelation to Stock.DailyUseMatchingItemRelation with a caller-assigned
 * string key and two required columns.
 */
using Eldatix.TorvaNia.Stock;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data
{
    /// <summary>
    ///     DailyUseMatchingItemRelation entity configuration.
    /// </summary>
    public class DailyUseMatchingItemRelationMap : EntityTypeConfiguration<DailyUseMatchingItemRelation>
    {
        public DailyUseMatchingItemRelationMap()
        {
            this.HasKey(x => x.Id);
            // DatabaseGeneratedOption.None means the database never generates the key, so every
            // new row must arrive with its Id already set, at most 50 characters.
            this.Property(x => x.Id).HasMaxLength(50).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            this.Property(x => x.HasMatchingItems).IsRequired();
            // Data is the only column here that is NOT NULL with no length cap.
            this.Property(x => x.Data).IsRequired();
            this.ToTable("DailyUseMatchingItemRelation", "Stock");
        }
    }
}
