namespace Eldatix.TorvaNia.Domain.Model.Lookups
{
    /// <summary>
    /// How restrictions of a cost-allocation instance are updated.
    /// </summary>
    public enum RestrictionUpdateMode
    {
        Update = 0,
        Overwrite = 1,
        Merge = 2,
        Replace = 3,
        Remove = 4,
        Delete = 5,
    }
}
