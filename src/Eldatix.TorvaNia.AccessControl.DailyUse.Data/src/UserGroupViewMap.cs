/*
 * Maps UserGroupView to AccessControl.UserGroupView, applying sync-entity conventions before the
 * name, description, access flags and permission reference rules.
 */
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using System.Data.Entity.ModelConfiguration;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    /// <summary>
    /// Map that use for AccessControl UserGroup table
    /// </summary>
    public class UserGroupViewMap : EntityTypeConfiguration<UserGroupView>
    {
        /// <summary>
        /// constructor class
        /// </summary>
        public UserGroupViewMap()
        {
            this.ConfigureAsSyncEntity();
            Property(x => x.Name).IsRequired().HasMaxLength(100);
            Property(x => x.Description).HasMaxLength(400);
            Property(x => x.HasAdminPortalAccess).IsRequired();
            Property(x => x.HasAdministratorAccess).IsRequired();
            Property(x => x.HasShopFloorInterfaceAccess).IsRequired();
            // accessPermission_update matches this string against AccessPermissionView.Id to find
            // the permission sets of administrator groups.
            Property(x => x.AccessPermissionsId).IsRequired().HasMaxLength(50);
            // This stays mapped as a plain column, although AccessPermissions_removal drops its
            // foreign key and index.
            Property(x => x.InternalAccessPermissionId);
            ToTable("UserGroupView", "AccessControl");
        }
    }
}
