namespace Eldatix.TorvaNia.Domain.Model.Lookups
{
    public enum IntervalTimeUnits
    {
        Minutes,
        Hours,
        Days,
    }
}
