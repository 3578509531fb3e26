using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Settings.Contracts;

namespace Eldatix.TorvaNia.Tasks.Services.Extensions
{
    public static class SettingValueExtensions
    {
        /// <summary>
        /// The customer's time zone, from the general settings values "TimeZoneInfo" and
        /// "TimeZoneDaylightAdjust" (the same defaults as GeneralSettings when a value is absent).
        /// </summary>
        public static TimeZoneInfo GetCurrentTimeZone(this IEnumerable<Settings.SettingValue> settingValues)
        {
            var general = new GeneralSettings(new SettingGroup { Id = GeneralSettings.SettingGroupId }, settingValues ?? Enumerable.Empty<Settings.SettingValue>());
            return DateTimeOffsetExtensions.GetTimeZoneInfo(general.TimeZoneInfo, general.TimeZoneDaylightAdjust);
        }
    }
}
