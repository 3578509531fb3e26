/*
 * Maps TimePeriodQuantityRestriction to the Stock schema table, storing a name, a type, a piece
 * count and a period held as ticks.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.ModelConfiguration;

    using Eldatix.TorvaNia.Infrastructure.EntityFramework;
    using Eldatix.TorvaNia.Stock;

    public class TimePeriodQuantityRestrictionMap : EntityTypeConfiguration<TimePeriodQuantityRestriction>
    {
        public TimePeriodQuantityRestrictionMap()
        {
            this.ConfigureAsSyncEntity();

            this.Property(x => x.Id).IsRequired().HasMaxLength(150);
            this.Property(x => x.Name).IsRequired().HasMaxLength(100);
            this.Property(x => x.Type).IsRequired();
            this.Property(x => x.NumberOfPieces).IsRequired();
            // Only the tick count is persisted; TimePeriod is left out of the model, so any change
            // to it must show up in TimePeriodInTicks to be saved.
            this.Property(x => x.TimePeriodInTicks).IsRequired();
            this.Ignore(x => x.TimePeriod);

            this.ToTable("TimePeriodQuantityRestriction", "Stock");
        }
    }
}
