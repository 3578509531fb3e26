/*
 * Maps shift quantity restrictions to the Stock.ShiftQuantityRestriction table, laid out like the
 * pick quantity restrictions but with required From and To columns added.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class ShiftQuantityRestrictionMap : EntityTypeConfiguration<ShiftQuantityRestriction>
    {
        public ShiftQuantityRestrictionMap()
        {
            this.ConfigureAsSyncEntity();

            Property(x => x.Id).IsRequired().HasMaxLength(150);
            Property(x => x.Name).IsRequired().HasMaxLength(100);
            Property(x => x.Type).IsRequired();
            Property(x => x.NumberOfPieces).IsRequired();
            // From and To are both non-null, so every row stores both values, and nothing here
            // checks that From comes before To.
            Property(x => x.From).IsRequired();
            Property(x => x.To).IsRequired();

            ToTable("ShiftQuantityRestriction", "Stock");
        }
    }
}
