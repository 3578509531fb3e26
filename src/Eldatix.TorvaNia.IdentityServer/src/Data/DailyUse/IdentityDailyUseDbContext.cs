/*
 * EF Core context for daily-use identity data. It maps the view, credential and privilege types
 * onto tables in the AccessControl and Stock schemas, plus the migration history table, and
 * declares no DbSet properties.
 */
using Microsoft.EntityFrameworkCore;

namespace Eldatix.TorvaNia.IdentityServer.Data.DailyUse
{
    internal sealed class IdentityDailyUseDbContext : DbContext
    {
        public IdentityDailyUseDbContext(DbContextOptions<IdentityDailyUseDbContext> options) : base(options)
        {
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<CustomerSettingsView>().ToTable("CustomerSettingsView", "AccessControl");

            // UserView is keyed on InternalId rather than Id, so the key must be set explicitly.
            // The second Entity<UserView>() call below adds to this configuration instead of
            // replacing it.
            modelBuilder.Entity<UserView>().ToTable("UserView", "AccessControl")
                .HasKey(x => x.InternalId);

            // Version is an optimistic concurrency token: an update whose stored Version no longer
            // matches the loaded value affects no row, and EF Core reports a concurrency failure.
            modelBuilder.Entity<UserView>().ToTable("UserView", "AccessControl")
                .Property(x => x.Version).IsConcurrencyToken();

            modelBuilder.Entity<UserGroupView>().ToTable("UserGroupView", "AccessControl");
            modelBuilder.Entity<OneTimeCredential>().ToTable("OneTimeCredential", "AccessControl");
            modelBuilder.Entity<ShopFloorPrivileges>().ToTable("ShopFloorPrivileges", "Stock");
            // Mapped as keyless, so its rows can be queried but never tracked or saved through
            // this context.
            modelBuilder.Entity<MigrationHistory>().ToTable("__MigrationHistory").HasNoKey();
        }
    }
}
