/*
 * Maps comments on serialized item instances to the Stock.SerializedItemInstanceComment table,
 * requiring the author name, timestamp, text and owning instance.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public sealed class SerializedItemInstanceCommentMap : EntityTypeConfiguration<SerializedItemInstanceComment>
    {
        public SerializedItemInstanceCommentMap()
        {
            this.ConfigureAsSyncEntity();

            // The owning instance is reached through EntityInternalId rather than a key named
            // after SerializedItemInstance, and EntityId is a separate required string.
            HasRequired(x => x.SerializedItemInstance).WithMany(x => x.Comments)
                .HasForeignKey(x => x.EntityInternalId);
            Property(x => x.UserName).IsRequired().HasMaxLength(100);
            Property(x => x.Timestamp).IsRequired();
            Property(x => x.EntityId).IsRequired().HasMaxLength(50);
            Property(x => x.Text).IsRequired().HasMaxLength(4000);

            ToTable("SerializedItemInstanceComment", "Stock");
        }
    }
}
