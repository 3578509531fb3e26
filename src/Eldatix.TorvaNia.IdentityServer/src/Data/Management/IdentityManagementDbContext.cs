/*
 * EF Core context for the Management schema, mapping brands, customers and users, plus the keyless
 * migration history table.
 */
using Microsoft.EntityFrameworkCore;

namespace Eldatix.TorvaNia.IdentityServer.Data.Management
{
    internal sealed class IdentityManagementDbContext : DbContext
    {
        public IdentityManagementDbContext(DbContextOptions<IdentityManagementDbContext> options) : base(options)
        {
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<BrandEntity>().ToTable("BrandEntity", "Management");
            modelBuilder.Entity<Customer>().ToTable("Customer", "Management");

            // Only User gets an explicit key, InternalId. Customer and BrandEntity have no
            // configured key and fall back to their Id property by convention.
            modelBuilder.Entity<User>().ToTable("User", "Management")
                .HasKey(x => x.InternalId);

            // Marks Version as the concurrency token, so updates check that it has not changed
            // since loading.
            modelBuilder.Entity<User>().ToTable("User", "Management")
                .Property(x => x.Version).IsConcurrencyToken();

            modelBuilder.Entity<MigrationHistory>().ToTable("__MigrationHistory").HasNoKey();
        }
    }
}
