using Eldatix.TorvaNia.AccessControl.DailyUse;
using System.Linq;
using System.Threading.Tasks;
using Eldatix.TorvaNia.AccessControl.Lookups;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.AccessControl.Contracts
{
    /// <summary>
    /// Records that a user accepted the licence agreement.
    /// </summary>
    public interface IAcceptancePolicyUserService
    {
        bool AcceptForUser(string userName);
    }
}

namespace Eldatix.TorvaNia.AccessControl.Contracts.DailyUse
{
    /// <summary>
    /// Device users: sign-in, retry policy, password reset and change.
    /// </summary>
    public interface IDailyUseUserService : IReadOnlyService<UserView>
    {
        bool AuthenticateUser(string userName, string password, string customerShortName, string reason = null);

        RetryPolicyStatus UpdateRetryPolicy(string userName, string customerShortName);

        LoginStatus CheckLoginStatus(string username, string customerShortName, string client);

        IUserCredentials TryGetUserForName(string userName, string customerShortName);

        IUserCredentials TryGetUserForOneTimeAccess(string key, string password, string customerShortName, out AuthenticationMethod method);

        void SendIsLockedNotificationEmail(UserView user);

        bool ChangePassword(string userId, string password);

        bool ResetPassword(string userName);

        bool Patch(UserView user);
    }
}

namespace Eldatix.TorvaNia.AccessControl.Contracts.Integration
{
    /// <summary>
    /// Brings the users of a Trajectory (Apex) device in line with the daily-use users.
    /// </summary>
    public interface ITrajectoryUserSynchronizationService
    {
        Task SynchronizeUsersAsync(string serialNumber);
    }
}

namespace Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts.DailyUse
{
    public interface IReadOnlyUserKeyRepository : IReadOnlyRepository<UserKey>
    {
    }

    public interface IUserRepository : IEntityRepository<UserView>
    {
    }

    public interface IUserGroupRepository : IEntityRepository<UserGroupView>
    {
    }

    /// <summary>
    /// The master user keys, as synchronized from the administration.
    /// </summary>
    public interface IUserKeyRepository : IEntityRepository<UserKey>, ICustomerDeletable
    {
    }

    /// <summary>
    /// User keys added or changed on the device.
    /// </summary>
    public interface IDailyUseUserKeyRepository : IEntityRepository<DailyUseUserKey>, ICustomerDeletable
    {
    }

    public interface IOneTimeCredentialRepository : IEntityRepository<OneTimeCredential>, ICustomerDeletable
    {
    }
}
