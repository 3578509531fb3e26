/*
 * Maps comments on serialized item instances to Stock.DailyUseSerializedItemInstanceComment, and
 * marks every configured column as required.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using Eldatix.TorvaNia.Infrastructure.EntityFramework;
    using System.Data.Entity.ModelConfiguration;

    public sealed class DailyUseSerializedItemInstanceCommentMap : EntityTypeConfiguration<DailyUseSerializedItemInstanceComment>
    {
        public DailyUseSerializedItemInstanceCommentMap()
        {
            this.ConfigureAsEntity();

            this.Property(x => x.LinkedEntityVersion).IsRequired();

            this.Property(x => x.UserName)
                .IsRequired()
                .HasMaxLength(100);

            this.Property(x => x.Timestamp)
                .IsRequired();

            this.Property(x => x.EntityId)
                .IsRequired()
                .HasMaxLength(50);

            // Text allows up to 4000 characters. A longer comment is rejected by EF validation
            // when it is saved.
            this.Property(x => x.Text)
                .IsRequired()
                .HasMaxLength(4000);

            this.ToTable("DailyUseSerializedItemInstanceComment", "Stock");
        }
    }
}
