/*
 * Converts DateTimeOffset values between UTC and a zone, and compares or truncates values to whole
 * seconds. A zone is named either by a system time zone id or by a TimeZone enum name such as
 * Plus2. Each conversion first passes the id through EnsureValidTimeZone. System ids go to
 * TimeZoneInfoHelper, while enum names and null or empty ids use a fixed hour shift from
 * GetBaseUtcOffset. A null daylightAdjust counts as false. The nullable overloads return null for
 * null input, and the non-nullable ones unwrap the shared result with .Value.
 */
using System;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.Domain.Services.Extensions
{
    public static class DateTimeOffsetExtensions
    {
        /// <summary>
        /// Minutes between the zone-shifted time and the input, with fractions truncated. On the
        /// enum-name path the shift moves the instant, so Plus2 gives 120 and Minus3 gives -180.
        /// </summary>
        public static int GetDateTimeOffset(this DateTimeOffset time, string timeZoneId, bool? datelightAdjust)
        {
            return (int) (GetCurrentDateTime(time, timeZoneId, datelightAdjust) - time).TotalMinutes;
        }

        public static DateTimeOffset? GetCurrentDateTime(this DateTimeOffset? time, string timeZoneId,
            bool? daylightAdjust)
        {
            return GetCurrentInternal(time, timeZoneId, daylightAdjust);
        }

        public static DateTimeOffset GetCurrentDateTime(this DateTimeOffset time, string timeZoneId, bool? daylightAdjust)
        {
            return GetCurrentInternal(time, timeZoneId, daylightAdjust).Value;
        }

        public static DateTimeOffset? GetCurrentDateTimeOffset(this DateTimeOffset? time, string timeZoneId,
            bool? daylightAdjust)
        {
            return GetCurrentOffsetInternal(time, timeZoneId, daylightAdjust);
        }

        public static DateTimeOffset GetCurrentDateTimeOffset(this DateTimeOffset time, string timeZoneId,
            bool? daylightAdjust)
        {
            return GetCurrentOffsetInternal(time, timeZoneId, daylightAdjust).Value;
        }

        public static DateTimeOffset? GetUtcDateTime(this DateTimeOffset? time, string timeZoneId, bool? daylightAdjust)
        {
            return GetUtcInternal(time, timeZoneId, daylightAdjust);
        }

        public static DateTimeOffset GetUtcDateTime(this DateTimeOffset time, string timeZoneId, bool? daylightAdjust)
        {
            return GetUtcInternal(time, timeZoneId, daylightAdjust).Value;
        }

        /// <summary>
        /// Results of EnsureValidTimeZone that are not system ids (enum names, null or empty) take
        /// the fixed shift. Multiplication 1 moves from UTC toward the zone.
        /// </summary>
        private static DateTimeOffset? GetCurrentInternal(DateTimeOffset? time, string timeZoneId,
            bool? daylightAdjust)
        {
            timeZoneId = EnsureValidTimeZone(timeZoneId);

            return TimeZoneInfoHelper.IsTimeZoneIdValid(timeZoneId)
                ? TimeZoneInfoHelper.ConvertToTimezoneTime(time, timeZoneId, daylightAdjust ?? false)
                : CalculateShiftedDateTime(time, timeZoneId, 1);
        }

        private static DateTimeOffset? GetCurrentOffsetInternal(DateTimeOffset? time, string timeZoneId,
            bool? daylightAdjust)
        {
            timeZoneId = EnsureValidTimeZone(timeZoneId);

            return TimeZoneInfoHelper.IsTimeZoneIdValid(timeZoneId)
                ? TimeZoneInfoHelper.ConvertToTimezoneTimeOffset(time, timeZoneId, daylightAdjust ?? false)
                : CalculateShiftedDateTimeOffset(time, timeZoneId, 1);
        }

        /// <summary>
        /// Multiplication -1 reverses the fixed shift: a clock of 12:00 with Plus2 becomes 10:00 at
        /// offset zero.
        /// </summary>
        private static DateTimeOffset? GetUtcInternal(DateTimeOffset? time, string timeZoneId, bool? daylightAdjust)
        {
            timeZoneId = EnsureValidTimeZone(timeZoneId);

            return TimeZoneInfoHelper.IsTimeZoneIdValid(timeZoneId)
                ? TimeZoneInfoHelper.ConvertToUtcTime(time, timeZoneId, daylightAdjust ?? false)
                : CalculateShiftedDateTime(time, timeZoneId, -1);
        }

        /// <summary>
        /// Null or empty passes through and later means a zero offset, or UTC in GetTimeZoneInfo.
        /// An id that is neither a system id nor an enum name is replaced by
        /// TimeZoneInfoHelper.DefaultZoneId.
        /// </summary>
        private static string EnsureValidTimeZone(string timeZoneId)
        {
            if (string.IsNullOrEmpty(timeZoneId))
                return timeZoneId;

            if (!TimeZoneInfoHelper.IsTimeZoneIdValid(timeZoneId)
                && !Names.Contains(timeZoneId))
            {
                return TimeZoneInfoHelper.DefaultZoneId;
            }

            return timeZoneId;
        }

        /// <summary>
        /// Normalises to offset zero, then moves the instant by the zone's hours. The clock shows
        /// zone time while the offset stays +00:00, so 10:00+00:00 with Plus2 gives 12:00+00:00.
        /// </summary>
        private static DateTimeOffset? CalculateShiftedDateTime(this DateTimeOffset? time, string timeZone,
            int multiplication)
        {
            if (!time.HasValue) return null;

            var result = time.Value;
            result = result.ToUniversalTime();
            return result.Add(GetBaseUtcOffset(timeZone, multiplication));
        }

        /// <summary>
        /// Unlike CalculateShiftedDateTime, this reattaches the zone offset to the shifted clock,
        /// so the instant is kept: 10:00+00:00 with Plus2 gives 12:00+02:00.
        /// </summary>
        private static DateTimeOffset? CalculateShiftedDateTimeOffset(this DateTimeOffset? time, string timeZone,
            int multiplication)
        {
            if (!time.HasValue) return null;

            var offset = GetBaseUtcOffset(timeZone, multiplication);

            var result = time.Value;
            result = result.ToUniversalTime();
            result = result.Add(offset);

            return new DateTimeOffset(result.DateTime, offset);
        }

        /// <summary>
        /// Turns a TimeZone enum name into a whole-hour offset multiplied by multiplication. Null,
        /// whitespace and Utc give zero.
        /// </summary>
        public static TimeSpan GetBaseUtcOffset(string timeZone, int multiplication)
        {
            if (string.IsNullOrWhiteSpace(timeZone)) return TimeSpan.Zero;

            // Enum.Parse is case-sensitive here and throws ArgumentException for a name not in the
            // enum.
            var timeZoneObj = (Model.Lookups.TimeZone) Enum.Parse(typeof (Model.Lookups.TimeZone), timeZone);
            if (timeZoneObj == Model.Lookups.TimeZone.Utc)
                return TimeSpan.Zero;

            // The digits after "plus" or "minus" are the hours: Minus3 with multiplication -1
            // gives +3 hours. "minus" is checked only when "plus" is absent.
            var value = timeZoneObj.ToString().ToLower();

            var hours = 0;

            if (value.IndexOf("plus") > -1)
            {
                if (int.TryParse(value.Substring(value.IndexOf("plus") + "plus".Length), out hours))
                    return TimeSpan.FromHours(hours*multiplication);
            }
            else if (value.IndexOf("minus") > -1)
            {
                if (int.TryParse(value.Substring(value.IndexOf("minus") + "minus".Length), out hours))
                    return TimeSpan.FromHours(-1*hours*multiplication);
            }

            // Reached when the name contains neither word, or when its suffix is not a plain
            // integer.
            throw new Exception($"GetCurrentDateTime: Invalid time zone '{timeZone}'.");
        }

        public static DateTimeOffset AdaptToTimeZone(this DateTimeOffset dateTimeOffset, string timeZoneId,
            bool? daylightAdjust)
        {
            var timeZoneInfo = GetTimeZoneInfo(timeZoneId, daylightAdjust);
            return AdaptToTimeZone(dateTimeOffset, timeZoneInfo);
        }

        /// <summary>
        /// Keeps the wall-clock reading and swaps in the zone's offset for that reading, which
        /// changes the instant: 09:00+00:00 in a +02:00 zone becomes 09:00+02:00. Ticks below one
        /// millisecond are dropped when the DateTime is rebuilt.
        /// </summary>
        public static DateTimeOffset AdaptToTimeZone(this DateTimeOffset dateTimeOffset, TimeZoneInfo timeZoneInfo)
        {
            // On the first or last day of the DateTimeOffset range, attaching another offset can
            // push the UTC value out of range and throw. These dates are converted instead, which
            // keeps their instant.
            if (dateTimeOffset.Year == DateTimeOffset.MinValue.Year
                && dateTimeOffset.Month == DateTimeOffset.MinValue.Month
                && dateTimeOffset.Day == DateTimeOffset.MinValue.Day
                || dateTimeOffset.Year == DateTimeOffset.MaxValue.Year
                    && dateTimeOffset.Month == DateTimeOffset.MaxValue.Month
                    && dateTimeOffset.Day == DateTimeOffset.MaxValue.Day)
            {
                return TimeZoneInfo.ConvertTime(dateTimeOffset, timeZoneInfo);
            }

            var dateTime = new DateTime(dateTimeOffset.Year, dateTimeOffset.Month, dateTimeOffset.Day,
                dateTimeOffset.Hour, dateTimeOffset.Minute, dateTimeOffset.Second, dateTimeOffset.Millisecond,
                DateTimeKind.Unspecified);
            return new DateTimeOffset(dateTime, timeZoneInfo.GetUtcOffset(dateTime));
        }

        public static DateTimeOffset? AdaptToTimeZone(this DateTimeOffset? dateTimeOffset, TimeZoneInfo timeZoneInfo)
        {
            if (!dateTimeOffset.HasValue) return null;
            return AdaptToTimeZone(dateTimeOffset.Value, timeZoneInfo);
        }

        /// <summary>
        /// Unlike AdaptToTimeZone, this keeps the instant and changes only the offset.
        /// </summary>
        public static DateTimeOffset? ConvertToTimeZone(this DateTimeOffset? dateTimeOffset, TimeZoneInfo timeZoneInfo)
        {
            if (!dateTimeOffset.HasValue) return null;
            return TimeZoneInfo.ConvertTime(dateTimeOffset.Value, timeZoneInfo);
        }

        /// <summary>
        /// Builds the zone used by AdaptToTimeZone; null or empty ids give UTC.
        /// </summary>
        public static TimeZoneInfo GetTimeZoneInfo(string timeZoneId, bool? daylightAdjust)
        {
            timeZoneId = EnsureValidTimeZone(timeZoneId);
            var timeZoneInfo = TimeZoneInfo.Utc;
            if (TimeZoneInfoHelper.IsTimeZoneIdValid(timeZoneId))
            {
                // Copies the system zone. Without daylightAdjust it drops the adjustment rules and
                // disables daylight saving, leaving the base offset fixed all year.
                if (timeZoneId != timeZoneInfo.Id)
                {
                    var adjust = daylightAdjust ?? false;
                    var zoneInfo = TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
                    timeZoneInfo = TimeZoneInfo.CreateCustomTimeZone(zoneInfo.Id, zoneInfo.BaseUtcOffset,
                        zoneInfo.DisplayName, zoneInfo.StandardName, zoneInfo.DaylightName,
                        adjust ? zoneInfo.GetAdjustmentRules() : null, !adjust);
                }
            }
            else if (!string.IsNullOrEmpty(timeZoneId))
            {
                // Have to support all arbitrary time zone ids like Plus2, Minus3, etc.
                timeZoneInfo = TimeZoneInfo.CreateCustomTimeZone(timeZoneId, GetBaseUtcOffset(timeZoneId, 1), timeZoneId,
                    timeZoneId);
            }
            return timeZoneInfo;
        }

        /// <summary>
        /// Enum names that EnsureValidTimeZone accepts as custom zone ids.
        /// </summary>
        private static readonly string[] Names = Enum.GetNames(typeof(Model.Lookups.TimeZone));
        
        /// <summary>
        /// Compares after dropping sub-second ticks, so 12:00:05.100 and 12:00:05.900 are equal. A
        /// null side counts as default(DateTimeOffset), the earliest possible value.
        /// </summary>
        public static int CompareDownToSeconds(this DateTimeOffset? first, DateTimeOffset? second)
        {
            return DateTimeOffset.Compare(TruncateMilliseconds(first), TruncateMilliseconds(second));
        }

        public static int CompareDownToSeconds(this DateTimeOffset first, DateTimeOffset? second)
        {
            return DateTimeOffset.Compare(TruncateMilliseconds(first), TruncateMilliseconds(second));
        }

        public static DateTimeOffset TruncateMilliseconds(this DateTimeOffset? value)
        {
            return !value.HasValue ? default(DateTimeOffset) : TruncateMilliseconds(value.Value);
        }

        public static DateTimeOffset TruncateMilliseconds(this DateTimeOffset value)
        {
            // Subtracts the ticks past the last whole second of the clock time, so 12:00:05.750
            // becomes 12:00:05 with the same offset.
            return value.AddTicks(-(value.Ticks % TimeSpan.TicksPerSecond));
        }
    }
}
