/*
 * Configures GridSettings storage: the shared entity setup, a required Name and GridName of at
 * most 100 characters each, and LayoutData mapped without extra rules, in Settings.GridSettings.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Settings.Contracts;

namespace Eldatix.TorvaNia.Settings.Data.Context
{
    public class GridSettingsMap : EntityTypeConfiguration<GridSettings>
    {
        public GridSettingsMap()
        {
            this.ConfigureAsEntity();

            Property(x => x.Name).IsRequired().HasMaxLength(100);
            Property(x => x.GridName).IsRequired().HasMaxLength(100);
            Property(x => x.LayoutData);

            //Table
            ToTable("GridSettings", "Settings");
        }
    }
}
