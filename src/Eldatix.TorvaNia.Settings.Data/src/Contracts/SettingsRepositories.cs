using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Settings.Contracts
{
    public interface ISettingGroupRepository : IReadOnlyRepository<SettingGroup>
    {
    }

    public interface ISettingValueRepository : IEntityRepository<SettingValue>, ICustomerDeletable
    {
    }

    public interface IGridSettingsRepository : IEntityRepository<GridSettings>, ICustomerDeletable
    {
    }

    public interface ICustomerSettingsRepository : IEntityRepository<CustomerSettings>, ICustomerDeletable
    {
    }

    public interface IAdminPortalPrivilegesRepository : IEntityRepository<AdminPortalPrivileges>, ICustomerDeletable
    {
    }
}
