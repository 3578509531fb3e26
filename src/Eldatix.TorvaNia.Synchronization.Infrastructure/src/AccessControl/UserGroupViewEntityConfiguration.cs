/*
 * Configures the UserGroupView entity for synchronization with seven plain properties, none of
 * them marked required.
 */
using Eldatix.TorvaNia.AccessControl;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.AccessControl
{
    public class UserGroupViewEntityConfiguration : SynchronizationEntityConfiguration<UserGroupView>
    {
        public UserGroupViewEntityConfiguration(IDataTransferStorage<UserGroupView> service, IEntityValidationService<UserGroupView> validator) : base(service, validator, typeof(UserGroupView).Name)
        {
            // Compared with UserGroupEntityConfiguration, this list adds Description and leaves
            // out HasERPAccess and HasExternalAccess. Each property here is passed to HasProperty
            // without IsRequired.
            HasProperty(x => x.Name);
            HasProperty(x => x.Description);
            HasProperty(x => x.HasAdministratorAccess);
            HasProperty(x => x.HasAdminPortalAccess);
            HasProperty(x => x.HasShopFloorInterfaceAccess);
            HasProperty(x => x.InternalAccessPermissionId);
            HasProperty(x => x.AccessPermissionsId);
        }
    }
}
