namespace Eldatix.TorvaNia.AccessControl.Lookups
{
    public enum PrivilegeGroupCode
    {
        ApGeneralPrivileges,
        ApSystemSettingsPrivileges,
        EntityPrivileges,
        PickingPrivileges,
        ReturningPrivileges,
        SfiGeneralPrivileges,
    }
}
