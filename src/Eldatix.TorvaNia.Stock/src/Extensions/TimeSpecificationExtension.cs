using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.Extensions
{
    public static class TimeSpecificationExtension
    {
        /// <summary>
        /// Returns the sums of hours, days and weeks of the @param <see cref="TimeSpecification"/> into seconds
        /// </summary>
        public static long? GetNumOfSeconds(this TimeSpecification timeSpecification)
        {
            // Null only when no part is set. Unset parts count as 0.
            if (timeSpecification == null || (!timeSpecification.Hours.HasValue && !timeSpecification.Days.HasValue && !timeSpecification.Weeks.HasValue))
            {
                return null;
            }

            // Example: Hours 2 and Days 1 give 7200 + 86400 = 93600 seconds.
            return
                (long)(timeSpecification.Hours.HasValue ? timeSpecification.Hours.Value * 3600 : 0) + // convert to seconds
                (long)(timeSpecification.Days.HasValue ? timeSpecification.Days.Value * 24 * 3600 : 0) + // convert to seconds
                (timeSpecification.Weeks.HasValue ? timeSpecification.Weeks.Value * 7 * 24 * 3600 : 0); // convert to seconds
        }

        /// <summary>
        /// Splits into whole weeks, days and hours. Parts that are 0 become null and seconds under
        /// an hour are dropped. Example: 93600 gives Days 1 and Hours 2.
        /// </summary>
        public static TimeSpecification GetFromSeconds(this long seconds)
        {
            // GetNumOfSeconds reads this empty result back as null, not 0.
            if (seconds == 0)
            {
                return new TimeSpecification(); // return empty time unit
            }

            int weeks = (int)seconds / (7 * 24 * 3600); // convert to weeks
            if (weeks > 0)
            {
                seconds -= weeks * 7 * 24 * 3600;
            }

            int days = (int)seconds / (24 * 3600); // convert to days
            if (days > 0)
            {
                seconds -= days * 24 * 3600;
            }

            int hours = (int)seconds / 3600; // convert to hours
            return new TimeSpecification { Weeks = weeks > 0 ? weeks : new int?(), Days = days > 0 ? days : new int?(), Hours = hours > 0 ? hours : new int?() };
        }
    }
}
