/*
 * Converts between .NET's DayOfWeek and the model's Days enumeration, with one case per weekday in
 * each direction. Because of this, the two enumerations' numeric values never need to match.
 */
using System;
using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.Domain.Model
{
    public class WeekDaysHelper
    {
        /// <summary>
        /// Maps each day by name, so it keeps working whatever numbers Days assigns. DayOfWeek
        /// itself numbers Sunday as 0.
        /// </summary>
        public static Days ToLocalDay(DayOfWeek dayOfWeek)
        {
            switch (dayOfWeek)
            {
                case DayOfWeek.Monday:
                    return Days.Monday;

                case DayOfWeek.Tuesday:
                    return Days.Tuesday;

                case DayOfWeek.Wednesday:
                    return Days.Wednesday;

                case DayOfWeek.Thursday:
                    return Days.Thursday;

                case DayOfWeek.Friday:
                    return Days.Friday;

                case DayOfWeek.Saturday:
                    return Days.Saturday;

                case DayOfWeek.Sunday:
                    return Days.Sunday;

                // Reached only for a cast integer outside the seven DayOfWeek values. It throws a
                // plain Exception.
                default:
                    throw new Exception("Invalid day of week.");
            }
        }

        public static DayOfWeek ToDayOfWeek(Days day)
        {
            switch (day)
            {
                case Days.Monday:
                    return DayOfWeek.Monday;

                case Days.Tuesday:
                    return DayOfWeek.Tuesday;

                case Days.Wednesday:
                    return DayOfWeek.Wednesday;

                case Days.Thursday:
                    return DayOfWeek.Thursday;

                case Days.Friday:
                    return DayOfWeek.Friday;

                case Days.Saturday:
                    return DayOfWeek.Saturday;

                case Days.Sunday:
                    return DayOfWeek.Sunday;

                // Reached for any Days value other than the seven listed, such as a cast integer.
                // It throws an ArgumentOutOfRangeException that carries the offending value.
                default:
                    throw new ArgumentOutOfRangeException(nameof(day), day, null);
            }
        }
    }
}
