namespace Eldatix.TorvaNia.Domain.Model.Lookups
{
    /// <summary>
    /// Resource names of access checks that guard a whole feature rather than one entity type.
    /// </summary>
    public static class ResourceLevelPrivilege
    {
        public const string Inventory = "Inventory";
    }
}
