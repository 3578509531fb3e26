using Eldatix.TorvaNia.AccessControl;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.AccessControl
{
    /// <summary>
    /// The user fields a device needs to sign users in; the group travels by its id.
    /// </summary>
    public class UserViewEntityConfiguration : SynchronizationEntityConfiguration<UserView>
    {
        public UserViewEntityConfiguration(IDataTransferStorage<UserView> service, IEntityValidationService<UserView> validator) : base(service, validator, typeof(UserView).Name)
        {
            HasProperty(x => x.Name);
            HasProperty(x => x.Password);
            HasProperty(x => x.Email);
            HasProperty(x => x.UserName);
            HasProperty(x => x.UserSurname);
            HasProperty(x => x.Language);
            HasProperty(x => x.IsLicenceAccepted);
            HasProperty(x => x.ResetPasswordDuringNextLogin);
            HasProperty(x => x.IsLocked);
            HasProperty(x => x.LockedUntil);
            HasProperty(x => x.InvalidLoginAttempts);
            HasProperty(x => x.LastLoginAttempt);
            HasProperty(x => x.ValidUntil);
            HasProperty(x => x.LastPasswordChangedOn);
            HasProperty(x => x.UserGroupId);
            HasProperty(x => x.AccessPermissionsId);
            HasProperty(x => x.IsAclGenerated);
        }
    }
}
