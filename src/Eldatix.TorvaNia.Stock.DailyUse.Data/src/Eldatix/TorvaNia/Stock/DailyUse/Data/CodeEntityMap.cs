/*
 * Configures how Entity Framework stores CodeEntity in the Stock.CodeEntity table, combining the
 * shared sync-entity setup with four required columns.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data
{
    /// <summary>
    ///     CodeEntity entity configuration.
    /// </summary>
    public class CodeEntityMap : EntityTypeConfiguration<CodeEntity>
    {
        public CodeEntityMap()
        {
            // The shared sync-entity configuration runs first, and the property rules below are
            // added to it.
            this.ConfigureAsSyncEntity();

            // Each of these three string columns is NOT NULL and capped at 50 characters, so a
            // longer value fails validation on save.
            this.Property(x => x.EntityId).IsRequired().HasMaxLength(50);
            this.Property(x => x.EntityType).IsRequired().HasMaxLength(50);
            this.Property(x => x.Code).IsRequired().HasMaxLength(50);
            this.Property(x => x.CodeType).IsRequired();

            this.ToTable("CodeEntity", "Stock");
        }
    }
}
