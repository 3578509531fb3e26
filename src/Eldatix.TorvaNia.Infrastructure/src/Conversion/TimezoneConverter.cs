namespace Eldatix.TorvaNia.Infrastructure.Conversion
{
    using Eldatix.TorvaNia.Domain.Model;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Converter class for time zones
    /// </summary>
    public sealed class TimeZoneConverter
    {
        /// <summary>
        /// Default instance of the converter
        /// </summary>
        public static TimeZoneConverter Default = new TimeZoneConverter();

        private static readonly DateTimeOffset UnixEpochStart = DateTimeOffset.FromUnixTimeSeconds(0);
        /// <summary>
        /// The table spans 1970-01-01 to 2100-01-02 UTC. The last until is the end date.
        /// </summary>
        private static readonly DateTimeOffset UnixEpochEnd = new DateTimeOffset(2100, 1, 2, 0, 0, 0, TimeSpan.Zero);

        /// <summary>
        /// Gets moment info from the current date using specified offset
        /// </summary>
        /// <param name="offset">The offset</param>
        /// <returns>The moment info containing current UTC offset</returns>
        public MomentInfo GetMomentInfo(int offset)
        {
            // One row that holds until the end date. The sign is negated because Offsets stores
            // minutes behind UTC, so +60 becomes -60.
            return new MomentInfo
            {
                Abbreviations = new[] { "1" },
                Offsets = new[] { -offset },
                Untils = new[] { UnixEpochEnd.ToUnixTimeMilliseconds() }
            };
        }

        /// <summary>
        /// Gets moment info from the current date using specified time zone info
        /// </summary>
        /// <param name="timeZoneInfo">The time zone info</param>
        /// <returns>The moment info containing current UTC offset</returns>
        public MomentInfo GetMomentInfo(TimeZoneInfo timeZoneInfo)
        {
            return GetMomentInfo(timeZoneInfo, UnixEpochStart, UnixEpochEnd);
        }

        private MomentInfo GetMomentInfo(TimeZoneInfo timeZoneInfo, DateTimeOffset start, DateTimeOffset end)
        {
            // One week in minutes: 10080.
            const int Week = 7 * 24 * 60;
            var untils = new List<long>();
            var offsets = new List<int>();
            Func<DateTimeOffset, int> getUtcOffset =
                dto => (int)TimeZoneInfo.ConvertTime(dto, timeZoneInfo).Offset.TotalMinutes;

            // Binary search to find dates where offset changes
            for (var date = new DateTimeOffset(start.Year, 1, 1, 0, 0, 0, TimeSpan.Zero);
                date < end;
                date = date.AddMinutes(Week))
            {
                // Each window is assumed to hold at most one change. A change reverted within the
                // same week leaves equal offsets at both ends and is not recorded.
                var from = date;
                var addMinuteResolution = Week;
                var toDate = date.AddMinutes(addMinuteResolution);
                if (toDate > end)
                {
                    toDate = end;
                }

                // We adjust the resolution by half at each iteration until we find tha actual date where offset change happens
                while (getUtcOffset(from) != getUtcOffset(toDate) && addMinuteResolution > 1)
                {
                    // Halving rounds up so odd spans stay covered: 10080, 5040, ..., 5, 3, 2, 1.
                    addMinuteResolution = (addMinuteResolution + 1) / 2;
                    // Keeps the change between from and toDate. From moves past the first half
                    // only when the offset is unchanged there.
                    if (getUtcOffset(from) == getUtcOffset(from.AddMinutes(addMinuteResolution)))
                    {
                        from = from.AddMinutes(addMinuteResolution);
                    }

                    toDate = from.AddMinutes(addMinuteResolution);
                    if (toDate > end)
                    {
                        toDate = end;
                    }
                }

                // At one-minute resolution, toDate is the first minute of the new offset and ends
                // the row for the old one.
                if (addMinuteResolution == 1 && getUtcOffset(from) != getUtcOffset(toDate))
                {
                    // Untils are milliseconds since the Unix epoch.
                    untils.Add((long)(toDate - UnixEpochStart).TotalMilliseconds);
                    offsets.Add(-getUtcOffset(from));
                }
            }

            // Add last bit
            untils.Add((long)(end - UnixEpochStart).TotalMilliseconds);
            // The final row holds the offset in force at the end date.
            offsets.Add(-getUtcOffset(end));

            // Abbreviations are just the row indices "0", "1", ..., one per until.
            return new MomentInfo
            {
                Abbreviations = untils.Select((value, index) => index.ToString()).ToArray(),
                Untils = untils.ToArray(),
                Offsets = offsets.ToArray()
            };
        }
    }
}
