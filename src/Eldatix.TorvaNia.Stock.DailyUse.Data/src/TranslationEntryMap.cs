/*
 * Maps TranslationEntry to the Stock schema, with InternalId as the primary key instead of Id.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.ModelConfiguration;

    using Eldatix.TorvaNia.Domain.Model;
    using Eldatix.TorvaNia.Infrastructure.EntityFramework;

    /// <summary>
    ///     Defines that the <see cref="TranslationEntry" /> entity.
    /// </summary>
    public class TranslationEntryMap : EntityTypeConfiguration<TranslationEntry>
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="TranslationEntryMap" /> class.
        /// </summary>
        public TranslationEntryMap()
        {
            this.ConfigureAsModifyableType();

            this.HasKey(x => x.InternalId);

            // With DatabaseGeneratedOption.None, the database does not generate the key, so
            // InternalId must be assigned before saving. A duplicate value fails on insert.
            this.Property(t => t.InternalId).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            // Id is excluded from the table and is not persisted.
            this.Ignore(x => x.Id);
            this.Property(x => x.InternalId).IsRequired();

            // Both string columns stay optional, capped at 16 and 400 characters.
            this.Property(x => x.CultureCode).HasMaxLength(16);

            this.Property(x => x.Translation).HasMaxLength(400);
            
            this.ToTable("TranslationEntry", "Stock");
        }
    }
}
