/*
 * Configures UserGroup for synchronization by registering its name, two permission ids and five
 * access flags with the base class. Three of these properties are marked required.
 */
using Eldatix.TorvaNia.AccessControl;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.AccessControl
{
    public class UserGroupEntityConfiguration : SynchronizationEntityConfiguration<UserGroup>
    {
        public UserGroupEntityConfiguration(IDataTransferStorage<UserGroup> service, IEntityValidationService<UserGroup> validator) : base(service, validator, typeof(UserGroup).Name)
        {
            // Name, HasAdminPortalAccess and HasAdministratorAccess are required; the two
            // permission ids and the remaining three flags are not.
            HasProperty(x => x.Name).IsRequired();
            HasProperty(x => x.InternalAccessPermissionId);
            HasProperty(x => x.AccessPermissionsId);
            HasProperty(x => x.HasAdminPortalAccess).IsRequired();
            HasProperty(x => x.HasAdministratorAccess).IsRequired();
            HasProperty(x => x.HasShopFloorInterfaceAccess);
            HasProperty(x => x.HasERPAccess);
            HasProperty(x => x.HasExternalAccess);
        }
    }
}
