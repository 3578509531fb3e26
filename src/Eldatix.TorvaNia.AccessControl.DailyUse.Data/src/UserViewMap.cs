using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using System.Data.Entity.ModelConfiguration;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    public class UserViewMap : EntityTypeConfiguration<UserView>
    {
        public UserViewMap()
        {
            this.ConfigureAsSyncEntity();
            Property(x => x.Name).IsRequired().HasMaxLength(100);
            Property(x => x.UserName).IsRequired().HasMaxLength(100);
            Property(x => x.UserSurname).HasMaxLength(100);
            Property(x => x.Email).HasMaxLength(100);
            Property(x => x.Password).HasMaxLength(400);
            Property(x => x.Language).HasMaxLength(10);
            Property(x => x.UserGroupId).HasMaxLength(50);
            Property(x => x.AccessPermissionsId).HasMaxLength(50);
            ToTable("UserView", "AccessControl");
        }
    }
}
