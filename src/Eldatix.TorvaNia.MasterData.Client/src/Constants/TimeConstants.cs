namespace Eldatix.TorvaNia.Domain.Constants
{
    public static class TimeConstants
    {
        public const int HoursInDay = 24;
    }
}
