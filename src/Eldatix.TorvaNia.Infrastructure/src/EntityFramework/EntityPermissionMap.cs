/*
 * Maps EntityPermission to a table of the same name in the schema passed by the caller. Its string
 * columns are required and length-limited, and Permissions and Type are required.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Domain.Model.AccessControl;

namespace Eldatix.TorvaNia.Infrastructure.EntityFramework
{
    public class EntityPermissionMap : EntityTypeConfiguration<EntityPermission>
    {
        public EntityPermissionMap(string schemaName)
        {
            // The shared setup from ConfigureAsEntity is applied before the per-property settings
            // below.
            this.ConfigureAsEntity();

            this.Property(x => x.Id)
                .IsRequired()
                .HasMaxLength(150);

            this.Property(x => x.Permissions)
                .IsRequired();

            this.Property(x => x.Name)
                .IsRequired()
                .HasMaxLength(100);

            this.Property(x => x.Type)
                .IsRequired();

            this.Property(x => x.EntityType)
                .IsRequired()
                .HasMaxLength(100);

            this.ToTable($"{nameof(EntityPermission)}", schemaName);
        }
    }
}
