/*
 * Maps entity permissions into the EntityPermission table of the Stock schema for the daily-use
 * context, with all five listed columns NOT NULL.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Domain.Model.AccessControl;
using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class StockDailyUseEntityPermissionMap : EntityTypeConfiguration<EntityPermission>
    {
        public StockDailyUseEntityPermissionMap()
        {
            this.ConfigureAsSyncEntity();

            // The Id column allows up to 150 characters, three times the 50 used for most id
            // columns in these mappings.
            this.Property(x => x.Id).IsRequired().HasMaxLength(150);
            this.Property(x => x.Permissions).IsRequired();
            this.Property(x => x.Name).IsRequired().HasMaxLength(100);
            this.Property(x => x.Type).IsRequired();
            this.Property(x => x.EntityType).IsRequired().HasMaxLength(100);

            ToTable("EntityPermission", "Stock");
        }
    }
}
