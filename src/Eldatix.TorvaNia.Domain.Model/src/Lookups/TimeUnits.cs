namespace Eldatix.TorvaNia.Domain.Model.Lookups
{
    public enum TimeUnits
    {
        Hours,
        Days,
        Weeks,
        Months,
        Years,
    }
}
