namespace Eldatix.TorvaNia.AccessControl.Lookups
{
    /// <summary>
    /// Stored as its number; no code names a value.
    /// </summary>
    public enum PrivilegeType
    {
    }
}
