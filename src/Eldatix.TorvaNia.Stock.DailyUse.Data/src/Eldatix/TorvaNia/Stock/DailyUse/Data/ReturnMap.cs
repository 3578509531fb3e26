/*
 * Maps returns to Stock.Return, capping string columns at 50 or 100 characters and requiring item,
 * device and quantity.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data
{
    using System.Data.Entity.ModelConfiguration;

    using Eldatix.TorvaNia.Infrastructure.EntityFramework;

    public class ReturnMap : EntityTypeConfiguration<Return>
    {
        public ReturnMap()
        {
            this.ConfigureAsEntity();

            Property(x => x.ItemId)
                .HasMaxLength(50)
                .IsRequired();

            // Without IsRequired, SerialNumber and UserName stay nullable string columns, just as
            // StockLocationId is stated to be explicitly.
            Property(x => x.SerialNumber)
                .HasMaxLength(50);

            Property(x => x.StockLocationId)
                .HasMaxLength(50)
                .IsOptional();

            Property(x => x.DeviceId)
                .HasMaxLength(50)
                .IsRequired();

            Property(x => x.Quantity).IsRequired();

            Property(x => x.UserName)
                .HasMaxLength(100);

            Property(x => x.LotNumber).IsOptional().HasMaxLength(50);

            // These four properties are left out of the model, so no columns exist for them and EF
            // neither saves nor loads them.
            Ignore(x => x.CostAllocationPath);
            Ignore(x => x.TypeOfReturn);
            Ignore(x => x.Source);
            Ignore(x => x.LocationRule);

            ToTable("Return", "Stock");
        }
    }
}
