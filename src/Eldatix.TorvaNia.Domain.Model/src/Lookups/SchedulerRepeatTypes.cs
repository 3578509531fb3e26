namespace Eldatix.TorvaNia.Domain.Model.Lookups
{
    public enum SchedulerRepeatTypes
    {
        Once,
        Every15Min,
        Every30Min,
        Hourly,
        Every6Hours,
        Every12Hours,
        Daily,
        Weekly,
        Monthly,
    }
}
