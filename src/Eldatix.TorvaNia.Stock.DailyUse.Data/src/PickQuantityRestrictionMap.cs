/*
 * Maps pick quantity restrictions to the Stock.PickQuantityRestriction table, with every
 * configured column non-null and no relationships to other entities.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class PickQuantityRestrictionMap : EntityTypeConfiguration<PickQuantityRestriction>
    {
        public PickQuantityRestrictionMap()
        {
            this.ConfigureAsSyncEntity();

            // Id is a string capped at 150 characters, wider than the 50-character identifiers in
            // the relation maps.
            Property(x => x.Id).IsRequired().HasMaxLength(150);
            Property(x => x.Name).IsRequired().HasMaxLength(100);
            Property(x => x.Type).IsRequired();
            Property(x => x.NumberOfPieces).IsRequired();

            ToTable("PickQuantityRestriction", "Stock");
        }
    }
}
