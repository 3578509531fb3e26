/*
 * Turns a TimePeriod, a value with a unit, into either an end time or a whole-day count, treating
 * a month as 30 days.
 */
using System;
using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.Domain.Model.Extensions
{
    public static class TimePeriodExtension
    {
        public static DateTimeOffset? CalculateFrom(this TimePeriod timePeriod, DateTimeOffset? from)
        {
            // A null start, period, value or unit yields null.
            if (from == null || timePeriod?.Value == null || timePeriod?.Units == null)
                return null;

            // Stays zero for any unit not listed below, so the start is returned unchanged.
            var timeSpan = TimeSpan.Zero;

            switch (timePeriod.Units)
            {
                case TimeUnits.Months:
                    // Months are fixed 30-day blocks: 2 months adds 60 days regardless of the
                    // calendar.
                    timeSpan = TimeSpan.FromDays(30 * timePeriod.Value.Value);
                    break;

                case TimeUnits.Weeks:
                    timeSpan = TimeSpan.FromDays(7 * timePeriod.Value.Value);
                    break;

                case TimeUnits.Days:
                    timeSpan = TimeSpan.FromDays(timePeriod.Value.Value);
                    break;

                case TimeUnits.Hours:
                    timeSpan = TimeSpan.FromHours(timePeriod.Value.Value);
                    break;
            }

            return from + timeSpan;
        }

        public static int? CalculateNumberOfDays(this TimePeriod timePeriod)
        {
            if (timePeriod?.Value == null || timePeriod?.Units == null)
                return null;

            switch (timePeriod.Units)
            {
                case TimeUnits.Months:
                    return timePeriod.Value * 30;

                case TimeUnits.Weeks:
                    return timePeriod.Value * 7;

                case TimeUnits.Hours:
                    // Integer division drops partial days: 47 hours gives 1, and 23 hours gives 0.
                    return timePeriod.Value / 24;
            }

            // Days and any other unit return the value unchanged.
            return timePeriod.Value;
        }
    }
}
