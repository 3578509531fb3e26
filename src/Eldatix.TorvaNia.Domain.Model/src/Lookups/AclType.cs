namespace Eldatix.TorvaNia.Domain.Model.Lookups
{
    public enum AclType
    {
        User,
        Role,
        Group,
    }
}
