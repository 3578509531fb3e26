/*
 * Maps AdminPortalPrivileges for Entity Framework. It runs the shared privileges setup first, then
 * marks each of the six access flags as required. The entity is stored in the
 * AdminPortalPrivileges table of the Settings schema.
 */
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Settings.Contracts;
using System.Data.Entity.ModelConfiguration;

namespace Eldatix.TorvaNia.Settings.Data.Context
{
    public class AdminPortalPrivilegesMap : EntityTypeConfiguration<AdminPortalPrivileges>
    {
        public AdminPortalPrivilegesMap()
        {
            // The shared privileges configuration is applied before the property rules below,
            // which add to it.
            this.ConfigureAsPrivilegesEntity();

            Property(x => x.CanAccessGeneralSettings).IsRequired();
            Property(x => x.CanAccessDiagnostics).IsRequired();
            Property(x => x.CanAccessIntegrations).IsRequired();
            Property(x => x.CanRunTasks).IsRequired();
            Property(x => x.CanAccessEventLog).IsRequired();
            Property(x => x.CanAccessDashboard).IsRequired();


#pragma warning disable S125
            //Table
            ToTable("AdminPortalPrivileges", "Settings");
#pragma warning restore S125
        }
    }
}
