/*
 * Configures the Entity Framework mapping of StorageModule to the StorageModule table in the Stock
 * schema. It sets length limits and required flags on the columns, links each module to a required
 * storage device, to its stock locations and to an optional connected module, and flattens nested
 * dimension values into named columns.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.ModelConfiguration;

    using Eldatix.TorvaNia.Infrastructure.EntityFramework;
    using Eldatix.TorvaNia.Stock;

    /// <summary>
    /// Represents the mapping class for <see cref="StorageModule"/>s.
    /// </summary>
    public class StorageModuleMap : EntityTypeConfiguration<StorageModule>
    {
        /// <summary>
        /// Constructor to set up the mapping.
        /// </summary>
        public StorageModuleMap()
        {
            this.ConfigureAsSyncEntity();

            this.Property(x => x.StorageDeviceId).IsRequired().HasMaxLength(50);
            this.HasRequired(x => x.StorageDevice);
            // Stock locations point back through an optional StorageModule, so a location can
            // exist without a module; the foreign key column name comes from convention.
            this.HasMany(x => x.StockLocations).WithOptional(sl => sl.StorageModule);

            this.Property(x => x.ConnectedModuleId).HasMaxLength(50).IsOptional();
            this.Property(x => x.ConnectedModuleInternalId).IsOptional();
            // WithMany() has no inverse collection, and the nullable ConnectedModuleInternalId is
            // the key, so null means no connected module; ConnectedModuleId is a separate string
            // column.
            this.HasOptional(x => x.ConnectedModule).WithMany().HasForeignKey(x => x.ConnectedModuleInternalId);

            this.Property(x => x.Name).HasMaxLength(100).IsRequired();
            this.Property(x => x.Description).HasMaxLength(1000);
            this.Property(x => x.Address).HasMaxLength(12).IsRequired();

            this.Property(x => x.Order).IsRequired();

            // Without HasColumnName, Entity Framework would name these nested complex-type columns
            // with an underscore, for example FirstDimension_From.
            this.Property(x => x.FirstDimension.From).HasColumnName("FirstDimensionFrom").HasMaxLength(10);
            this.Property(x => x.FirstDimension.To).HasColumnName("FirstDimensionTo").HasMaxLength(10);
            this.Property(x => x.SecondDimension.From).HasColumnName("SecondDimensionFrom").HasMaxLength(10);
            this.Property(x => x.SecondDimension.To).HasColumnName("SecondDimensionTo").HasMaxLength(10);

            this.Property(x => x.DefaultStockLocationDimension.X).HasColumnName("DefaultStockLocationDimensionX");
            this.Property(x => x.DefaultStockLocationDimension.Y).HasColumnName("DefaultStockLocationDimensionY");
            this.Property(x => x.DefaultStockLocationDimension.Z).HasColumnName("DefaultStockLocationDimensionZ");

            this.ToTable("StorageModule", "Stock");
        }
    }
}
