using System.Data.Entity;
using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    /// <summary>
    /// The daily-use access-control tables that device synchronization reads.
    /// </summary>
    public interface IAccessControlDailyUseSynchronizationDbContext : IDbContext
    {
        DbSet<UserView> Users { get; set; }

        DbSet<UserGroupView> UserGroups { get; set; }

        DbSet<CustomerSettingsView> CustomerSettings { get; set; }

        DbSet<TEntity> Set<TEntity>() where TEntity : class;
    }
}
