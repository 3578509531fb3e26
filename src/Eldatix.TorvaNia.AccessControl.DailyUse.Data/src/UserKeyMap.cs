/*
 * Maps UserKey to AccessControl.UserKey, storing the key number, its type and the id of the owning
 * user.
 */
using Eldatix.TorvaNia.AccessControl;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using System.Data.Entity.ModelConfiguration;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    /// <summary>
    /// Map that use for AccessControl UserKeys table
    /// </summary>
    public class UserKeyMap : EntityTypeConfiguration<UserKey>
    {
        /// <summary>
        /// constructor class
        /// </summary>
        public UserKeyMap()
        {
            this.ConfigureAsSyncEntity();
            // This is required and holds up to 100 characters.
            Property(x => x.Number).IsRequired().HasMaxLength(100);
            Property(x => x.Type).IsRequired();
            Property(x => x.UserId).IsRequired().HasMaxLength(50);
            // Both of these are ignored, so the link to a user rests only on the string UserId,
            // with no navigation property and no foreign key.
            Ignore(x => x.InternalUserId);
            Ignore(x => x.User);
            ToTable("UserKey", "AccessControl");
        }
    }
}
