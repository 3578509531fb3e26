/*
 * Maps returned quantities to Stock.ReturnedQuantity, each tied to a required pick through PickId,
 * with the key, audit and version columns set up here instead of by a shared helper.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data
{
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.ModelConfiguration;

    public class ReturnedQuantityMap : EntityTypeConfiguration<ReturnedQuantity>
    {
        public ReturnedQuantityMap()
        {
            // InternalId has no column; the string Id is the key, and the application must set it
            // before insert because the database generates none.
            Ignore(x => x.InternalId);

            Property(x => x.CustomerId).IsRequired();

            HasKey(x => x.Id);
            Property(x => x.Id)
                .HasMaxLength(50)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);

            Property(x => x.CreatedOn).IsRequired();
            Property(x => x.CreatedBy)
                .HasMaxLength(50)
                .IsRequired();
            Property(x => x.LastModified).IsRequired();
            Property(x => x.ModifiedBy)
                .HasMaxLength(50)
                .IsRequired();

            // Version is a concurrency token, so EF puts its original value in UPDATE and DELETE
            // filters and rejects stale saves.
            Property(x => x.Version)
                .IsConcurrencyToken()
                .IsRequired();

            Property(x => x.PickId)
                .IsRequired()
                .HasMaxLength(50);

            HasRequired(x => x.Pick)
                .WithMany(y => y.ReturnedQuantities)
                .HasForeignKey(x => x.PickId);

            Property(x => x.DeviceId)
                .IsRequired()
                .HasMaxLength(50);

            Property(x => x.Quantity).IsRequired();

            ToTable("ReturnedQuantity", "Stock");
        }
    }
}
