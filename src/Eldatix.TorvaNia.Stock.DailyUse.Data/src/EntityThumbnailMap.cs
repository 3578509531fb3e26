/*
 * Maps thumbnails to Stock.EntityThumbnail. Each row names its entity by an id and a type string
 * and holds a MIME type and the content, and all four of these columns are NOT NULL.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class EntityThumbnailMap : EntityTypeConfiguration<EntityThumbnail>
    {
        public EntityThumbnailMap()
        {
            this.ConfigureAsSyncEntity();

            this.Property(x => x.EntityId).IsRequired().HasMaxLength(50);
            this.Property(x => x.EntityType).IsRequired().HasMaxLength(50);
            this.Property(x => x.MimeType).IsRequired().HasMaxLength(50);
            this.Property(x => x.Content).IsRequired();

            ToTable("EntityThumbnail", "Stock");
        }
    }
}
