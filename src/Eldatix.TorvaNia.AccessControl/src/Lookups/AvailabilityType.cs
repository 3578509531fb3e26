namespace Eldatix.TorvaNia.AccessControl.Lookups
{
    public enum AvailabilityType
    {
        PerPick,
        PerShift,
        PerTimePeriod,
    }
}
