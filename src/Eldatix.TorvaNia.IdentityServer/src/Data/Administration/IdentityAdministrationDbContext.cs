/*
 * An EF Core context for the administration database. OnModelCreating maps each entity to its
 * table in the AccessControl or Settings schema.
 */
using Microsoft.EntityFrameworkCore;
using Eldatix.TorvaNia.IdentityServer.Models.Lookups;

namespace Eldatix.TorvaNia.IdentityServer.Data.Administration;

internal sealed class IdentityAdministrationDbContext : DbContext
{
    public IdentityAdministrationDbContext(DbContextOptions<IdentityAdministrationDbContext> options)
        : base(options)
    {
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<Customer>()
            .ToTable("Customer", "AccessControl");

        var userBuilder = modelBuilder.Entity<User>().ToTable("User", "AccessControl");
        // User is keyed by InternalId rather than the string Id. Version is a concurrency token,
        // so an update whose original Version no longer matches the stored row fails with a
        // concurrency exception.
        userBuilder.HasKey(x => x.InternalId);
        userBuilder.Property(x => x.Version)
            .IsConcurrencyToken();

        modelBuilder.Entity<UserGroup>()
            .ToTable("UserGroup", "AccessControl");

        modelBuilder.Entity<UserAcl>()
            .ToTable("UserAcl", "AccessControl");

        modelBuilder.Entity<ApiKey>()
            .ToTable("ApiKey", "AccessControl");

        modelBuilder.Entity<CustomerSettings>()
            .ToTable("CustomerSettings", "Settings");

        modelBuilder.Entity<SettingValue>()
            .ToTable("SettingValue", "Settings");

        // MigrationHistory is keyless, so its rows can be queried but not tracked or saved.
        modelBuilder.Entity<MigrationHistory>()
            .HasNoKey()
            .ToTable("__MigrationHistory");
    }
}
