/*
 * Maps documents attached to serialized item instances to the Stock.SerializedItemDocument table,
 * and each document needs a name, a path of up to 400 characters and one owning instance.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class SerializedItemDocumentMap : EntityTypeConfiguration<SerializedItemDocument>
    {
        public SerializedItemDocumentMap()
        {
            this.ConfigureAsSyncEntity();

            Property(x => x.Name).IsRequired().HasMaxLength(100);
            Property(x => x.Path).IsRequired().HasMaxLength(400);
            Property(x => x.SerializedItemInstanceId).IsRequired().HasMaxLength(50);

            // The relationship uses SerializedItemInstanceInternalId, while the
            // SerializedItemInstanceId string above is stored as its own required column.
            HasRequired(x => x.SerializedItemInstance).WithMany(y => y.Documents)
                .HasForeignKey(x => x.SerializedItemInstanceInternalId);

            ToTable("SerializedItemDocument", "Stock");
        }
    }
}
