using System.Data.Entity;
using Eldatix.TorvaNia.AccessControl.DailyUse;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts.DailyUse;
using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.AccessControl.Infrastructure.Database.DailyUse
{
    /// <summary>
    /// Device users of the daily-use database; only the sign-in state of a user is written back.
    /// </summary>
    public class ReadOnlyUserRepository : ReadOnlyDbRepository<UserView>, IReadOnlyUserRepository
    {
        public ReadOnlyUserRepository(DbContext dbContext) : base(dbContext)
        {
        }

        /// <summary>
        /// Saves the changes made to a user read from this repository (or attached to it).
        /// </summary>
        public bool Patch(UserView user)
        {
            var entry = DbContext.Entry(user);
            if (entry.State == EntityState.Detached)
            {
                DbContext.Set<UserView>().Attach(user);
                entry.State = EntityState.Modified;
            }

            DbContext.SaveChanges();
            return true;
        }
    }

    public class ReadOnlyUserKeyRepository : ReadOnlyDbRepository<UserKey>, IReadOnlyUserKeyRepository
    {
        public ReadOnlyUserKeyRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }

    public class UserDbRepository : EntityDbRepository<UserView>, IUserRepository
    {
        public UserDbRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }

    public class UserGroupDbRepository : EntityDbRepository<UserGroupView>, IUserGroupRepository
    {
        public UserGroupDbRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }

    public class UserKeyDbRepository : EntityDbRepository<UserKey>, IUserKeyRepository
    {
        public UserKeyDbRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }

    public class DailyUseUserKeyDbRepository : EntityDbRepository<DailyUseUserKey>, IDailyUseUserKeyRepository
    {
        public DailyUseUserKeyDbRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }

    public class OneTimeCredentialDbRepository : EntityDbRepository<OneTimeCredential>, IOneTimeCredentialRepository
    {
        public OneTimeCredentialDbRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }

    /// <summary>
    /// The daily-use copy of the access-control security settings: one row per customer.
    /// </summary>
    public class SettingsViewDbRepository : EntityDbRepository<SettingsView>, ISettingsViewRepository, ICustomerDeletable
    {
        public SettingsViewDbRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }
}
