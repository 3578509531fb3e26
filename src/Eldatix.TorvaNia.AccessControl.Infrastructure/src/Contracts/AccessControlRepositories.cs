using System.Linq;
using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts
{
    public interface IAccessPermissionsRepository : IEntityRepository<AccessPermissions>, ICustomerDeletable
    {
    }

    public interface IAdminPortalPrivilegesRepository : IEntityRepository<AdminPortalPrivileges>, ICustomerDeletable
    {
    }

    public interface IApiKeyRepository : IEntityRepository<ApiKey>, ICustomerDeletable
    {
    }

    public interface ICustomerSettingsViewRepository : IEntityRepository<CustomerSettingsView>, ICustomerDeletable
    {
    }

    public interface IDataAccessGroupRepository : IReadOnlyRepository<DataAccessGroup>
    {
    }

    public interface IExcludeListAssignmentRepository : IEntityRepository<ExcludeListAssignment>, ICustomerDeletable
    {
    }

    public interface IIncludeListAssignmentRepository : IEntityRepository<IncludeListAssignment>, ICustomerDeletable
    {
    }

    public interface ILegalDocumentRepository : IEntityRepository<LegalDocument>, ICustomerDeletable
    {
    }

    public interface IPermissionDataAccessGroupAssignmentRepository : IEntityRepository<PermissionDataAccessGroupAssignment>, ICustomerDeletable
    {
    }

    public interface IPermissionDataAccessGroupEntityAssignmentRepository : IEntityRepository<PermissionDataAccessGroupEntityAssignment>, ICustomerDeletable
    {
    }

    public interface IPermissionPrivilegeGroupAssignmentRepository : IEntityRepository<PermissionPrivilegeGroupAssignment>, ICustomerDeletable
    {
    }

    public interface IPermissionProductAccessGroupAssignmentRepository : IEntityRepository<PermissionProductAccessGroupAssignment>, ICustomerDeletable
    {
    }

    public interface IPrivilegeRepository : IReadOnlyRepository<Privilege>
    {
    }

    public interface IPrivilegeGroupRepository : IReadOnlyRepository<PrivilegeGroup>
    {
    }

    public interface IPrivilegeGroupPrivilegeAssignmentRepository : IEntityRepository<PrivilegeGroupPrivilegeAssignment>, ICustomerDeletable
    {
    }

    public interface IProductAccessGroupAclRepository : IEntityRepository<ProductAccessGroupAcl>, ICustomerDeletable
    {
    }

    public interface IProductAccessGroupRepository : IEntityRepository<ProductAccessGroup>, ICustomerDeletable
    {
    }

    public interface ICustomerRepository
    {
        IQueryable<Customer> Get();

        void Add(Customer item);

        Customer Update(int id, Customer item);
    }
}
