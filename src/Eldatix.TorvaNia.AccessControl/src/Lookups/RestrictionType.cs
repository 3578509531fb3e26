namespace Eldatix.TorvaNia.AccessControl.Lookups
{
    public enum RestrictionType
    {
        Units,
        Value,
    }
}
