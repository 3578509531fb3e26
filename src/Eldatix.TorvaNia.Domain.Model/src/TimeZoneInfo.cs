/*
 * Lists system time zones and converts times between UTC and a named zone. Conversions either
 * follow the zone's daylight-saving rules or use its fixed base offset only. Every conversion
 * first resolves the id through FindConversionZone, which throws on blank or unknown ids.
 * IsTimeZoneIdValid offers the same check without throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.Domain.Model
{
	/// <summary>
	/// Zone view holding its id, an optional daylight-saving flag and MomentInfo arrays.
	/// </summary>
	public sealed class TimeZoneInfoView
	{
		#region Properties

		public string Id { get; set; }

		public bool? SupportDaylightSaving { get; set; }

		public MomentInfo MomentInfo { get; set; }

		#endregion Properties
	}

	public class TimeZoneInfoHelper
    {
		/// <summary>
		/// Copies each system zone into a TimeZoneItem with its id, display name and
		/// daylight-saving support.
		/// </summary>
		public static ICollection<TimeZoneItem> GetTimeZones()
		{
			return TimeZoneInfo.GetSystemTimeZones()
				.Select(x => new TimeZoneItem
				{
					Id = x.Id,
					Name = x.DisplayName,
					SupportDaylightSaving = x.SupportsDaylightSavingTime
				})
				.ToArray();
		}

		public static string DefaultZoneId
		{
			get { return TimeZoneInfo.Utc.Id; }
		}

		public static bool IsTimeZoneIdValid(string timeZoneId)
		{
			// Blank ids fail at once. Any exception from the lookup, such as for an unknown id,
			// also yields false.
			if (string.IsNullOrWhiteSpace(timeZoneId))
			{
				return false;
			}

			try
			{
				return TimeZoneInfo.FindSystemTimeZoneById(timeZoneId) != null;
			}
			catch
			{
				return false;
			}
		}

		public static bool IsDaylightSavingSupported(string timeZoneId)
		{
			// Unknown or null ids match no zone and give false.
			var info = TimeZoneInfo.GetSystemTimeZones().Where(x => x.Id == timeZoneId).FirstOrDefault();

			return info != null && info.SupportsDaylightSavingTime;
		}

        /// <summary>
        /// Returns the zone's wall-clock time but labels it with a zero offset. Take a zone with
        /// base offset +1 that moves to +2 in summer: 12:00 UTC in summer gives 14:00+00:00 with
        /// useDaylightAdjust set, and 13:00+00:00 without it, because only the base offset applies.
        /// </summary>
        public static DateTimeOffset? ConvertToTimezoneTime(DateTimeOffset? time, string timeZoneId, bool useDaylightAdjust)
        {
            if(!time.HasValue)
            {
                return null;
            }
            var tz = FindConversionZone(timeZoneId);

            if (useDaylightAdjust)
            {
                var localtime = TimeZoneInfo.ConvertTime(time.Value, tz);
                return new DateTimeOffset(localtime.DateTime, TimeSpan.Zero);
            }
            else
            {
                var baseTime = time.Value;
                var localtime = baseTime.ToOffset(tz.BaseUtcOffset);
                return new DateTimeOffset(localtime.DateTime, TimeSpan.Zero);
            }
        }

        /// <summary>
        /// Same conversion, but keeps the zone's real offset. In that summer example the result is
        /// 14:00+02:00 or 13:00+01:00, and the instant itself stays unchanged.
        /// </summary>
        public static DateTimeOffset? ConvertToTimezoneTimeOffset(DateTimeOffset? time, string timeZoneId, bool useDaylightAdjust)
        {
            if (!time.HasValue)
            {
                return null;
            }
            var tz = FindConversionZone(timeZoneId);

            if (useDaylightAdjust)
            {
                var localtime = TimeZoneInfo.ConvertTime(time.Value, tz);
                return localtime;
            }
            else
            {
                var baseTime = time.Value;
                var localtime = baseTime.ToOffset(tz.BaseUtcOffset);
                return localtime;
            }
        }

        /// <summary>
        /// With the daylight adjustment, the wall-clock part is read as local time in the zone and
        /// the input's own offset is ignored: 14:00 in a zone at +2 gives 12:00+00:00. A wall time
        /// skipped by a daylight-saving change makes ConvertTimeToUtc throw. Without the
        /// adjustment, the instant is shifted by the negated base offset, so 14:00+00:00 with base
        /// +1 gives 13:00+00:00.
        /// </summary>
        public static DateTimeOffset? ConvertToUtcTime(DateTimeOffset? time, string timeZoneId, bool useDaylightAdjust)
        {
            if (!time.HasValue)
            {
                return null;
            }
            var tz = FindConversionZone(timeZoneId);

            if (useDaylightAdjust)
            {
                var utcTime = time.Value;
                var localtime = TimeZoneInfo.ConvertTimeToUtc(utcTime.DateTime, tz);
                return new DateTimeOffset(localtime, TimeSpan.Zero);
            }
            else
            {
                var baseTime = time.Value;
                var localtime = baseTime.ToOffset(tz.BaseUtcOffset.Negate());
                return new DateTimeOffset(localtime.DateTime, TimeSpan.Zero);
            }
        }

        /// <summary>
        /// Blank ids and lookup failures both surface as a plain Exception whose message names the
        /// id. The lookup's own exception is not attached as an inner exception.
        /// </summary>
        public static TimeZoneInfo FindConversionZone(string timeZoneId)
        {
            if (string.IsNullOrWhiteSpace(timeZoneId))
            {
                throw new Exception("ConvertToTimezone: Invalid time zone - not specified.");
            }

            try
            {
                return TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
            }
            catch (Exception)
            {
                throw new Exception("ConvertToTimezone: Invalid time zone '" + timeZoneId + "'.");
            }
        }
    }

    /// <summary>
    /// Flattened copy of a system time zone's id, display name and daylight-saving support, as
    /// filled by GetTimeZones.
    /// </summary>
    public class TimeZoneItem
    {
        #region Properties

        public string Id { get; set; }

        public string Name { get; set; }

        public bool SupportDaylightSaving { get; set; }

        #endregion Properties
    }
}
