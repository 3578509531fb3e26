using System.Linq;
using Eldatix.TorvaNia.AccessControl.DailyUse;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.AccessControl
{
    /// <summary>
    /// A device user's own settings of the shop-floor interface.
    /// </summary>
    public class UserSettings
    {
        public bool RememberLastDevice { get; set; }
    }

    public interface IUserSettingsService
    {
        UserSettings InsertOrUpdate(string userName, UserSettings settings);

        UserSettings Get(string userName);
    }
}

namespace Eldatix.TorvaNia.AccessControl.Contracts.DailyUse
{
    /// <summary>
    /// The current version of a user key as devices see it.
    /// </summary>
    public class UserKeyView : Entity
    {
        public string Number { get; set; }

        public DailyUseUserKeyType Type { get; set; }

        public string UserId { get; set; }
    }

    public interface IDailyUseAccessControlSettingsViewService
    {
        SettingsView Get();
    }

    public interface IDailyUseUserKeyService
    {
        IQueryable<UserKeyView> GetEntitiesViews(string deviceId = null);

        OneTimeCredential CreateOneTimeAccess(string key, DailyUseUserKeyType type);

        OneTimeCredential ConsumeOneTimeAccess(string id, string password);

        UserKeyInfo[] GetAuthenticationMethods(string deviceId, string userId);
    }

    public interface IDailyUseUserKeyValidationService
    {
        EntityValidationResult ValidateBeforeAdd(DailyUseUserKey entity);

        EntityValidationResult ValidateBeforeGet(string id);

        EntityValidationResult ValidateBeforeUpdate(string id, DailyUseUserKey entity);
    }

    public interface IDailyUseUserValidationService : IEntityValidationService<UserView>
    {
        EntityValidationResult OnPasswordResetValidate(string userName, string userEmail);

        EntityValidationResult OnPasswordChangeValidate(string id, string password);
    }
}

namespace Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts.DailyUse
{
    /// <summary>
    /// Device users, read-only except for login-state patches.
    /// </summary>
    public interface IReadOnlyUserRepository : IReadOnlyRepository<UserView>
    {
        bool Patch(UserView user);
    }

    public interface ISettingsViewRepository : IReadOnlyRepository<SettingsView>
    {
    }
}
