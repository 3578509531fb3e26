using System;
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure.Conversion;

namespace Eldatix.TorvaNia.Settings.Contracts
{
    /// <summary>
    /// The customer's general settings (company, language, currency, time zone, news feed).
    /// </summary>
    public class GeneralSettings : SettingGroup
    {
        public const string SettingGroupId = "GeneralSettings";

        #region Defaults

        private static readonly SettingValue CompanyNameDefaultValue = Default(nameof(CompanyName), string.Empty, SettingValueDataType.String);
        private static readonly SettingValue LanguageDefaultValue = Default(nameof(Language), "en-US", SettingValueDataType.String);
        private static readonly SettingValue CurrencyDefaultValue = Default(nameof(Currency), "EUR", SettingValueDataType.String);
        private static readonly SettingValue CurrencyPositionDefaultValue = Default(nameof(CurrencyPosition), "After", SettingValueDataType.String);
        private static readonly SettingValue DateTimeFormatDefaultValue = Default(nameof(DateTimeFormat), "dd.MM.yyyy HH:mm", SettingValueDataType.String);
        private static readonly SettingValue TimeZoneInfoDefaultValue = Default(nameof(TimeZoneInfo), TimeZoneInfoHelper.DefaultZoneId, SettingValueDataType.String);
        private static readonly SettingValue TimeZoneDaylightAdjustDefaultValue = Default(nameof(TimeZoneDaylightAdjust), Convert.ToString(false), SettingValueDataType.Boolean);
        private static readonly SettingValue NewsFeedForAPDefaultValue = Default(nameof(NewsFeedForAP), Convert.ToString(true), SettingValueDataType.Boolean);
        private static readonly SettingValue NewsFeedAddressDefaultValue = Default(nameof(NewsFeedAddress), string.Empty, SettingValueDataType.String);
        private static readonly SettingValue FirstDayOfWeekDefaultValue = Default(nameof(FirstDayOfWeek), DayOfWeek.Monday.ToString(), SettingValueDataType.String);

        #endregion

        public GeneralSettings()
        {
        }

        public GeneralSettings(SettingGroup settingGroup, IEnumerable<SettingValue> settingValues)
            : base(settingGroup, settingValues)
        {
        }

        public override string Id
        {
            get => SettingGroupId;
            set { }
        }

        public string CompanyName
        {
            get => GetStringSetting(nameof(CompanyName), CompanyNameDefaultValue);
            set => SetSetting(nameof(CompanyName), value, CompanyNameDefaultValue);
        }

        public string Language
        {
            get => GetStringSetting(nameof(Language), LanguageDefaultValue);
            set => SetSetting(nameof(Language), value, LanguageDefaultValue);
        }

        public string Currency
        {
            get => GetStringSetting(nameof(Currency), CurrencyDefaultValue);
            set => SetSetting(nameof(Currency), value, CurrencyDefaultValue);
        }

        public string CurrencyPosition
        {
            get => GetStringSetting(nameof(CurrencyPosition), CurrencyPositionDefaultValue);
            set => SetSetting(nameof(CurrencyPosition), value, CurrencyPositionDefaultValue);
        }

        public string DateTimeFormat
        {
            get => GetStringSetting(nameof(DateTimeFormat), DateTimeFormatDefaultValue);
            set => SetSetting(nameof(DateTimeFormat), value, DateTimeFormatDefaultValue);
        }

        /// <summary>
        /// The time zone id.
        /// </summary>
        public string TimeZoneInfo
        {
            get => GetStringSetting(nameof(TimeZoneInfo), TimeZoneInfoDefaultValue);
            set => SetSetting(nameof(TimeZoneInfo), value, TimeZoneInfoDefaultValue);
        }

        public bool? TimeZoneDaylightAdjust
        {
            get => GetBooleanSetting(nameof(TimeZoneDaylightAdjust), TimeZoneDaylightAdjustDefaultValue);
            set => SetSetting(nameof(TimeZoneDaylightAdjust), value, TimeZoneDaylightAdjustDefaultValue);
        }

        public bool? NewsFeedForAP
        {
            get => GetBooleanSetting(nameof(NewsFeedForAP), NewsFeedForAPDefaultValue);
            set => SetSetting(nameof(NewsFeedForAP), value, NewsFeedForAPDefaultValue);
        }

        public string NewsFeedAddress
        {
            get => GetStringSetting(nameof(NewsFeedAddress), NewsFeedAddressDefaultValue);
            set => SetSetting(nameof(NewsFeedAddress), value, NewsFeedAddressDefaultValue);
        }

        /// <summary>
        /// A DayOfWeek name.
        /// </summary>
        public string FirstDayOfWeek
        {
            get => GetStringSetting(nameof(FirstDayOfWeek), FirstDayOfWeekDefaultValue);
            set => SetSetting(nameof(FirstDayOfWeek), value, FirstDayOfWeekDefaultValue);
        }

        /// <summary>
        /// Built anew on every read, from the time zone id and the daylight adjustment flag.
        /// </summary>
        public TimeZoneInfoView CurrentTimeZoneInfo
        {
            get
            {
                var daylightAdjust = TimeZoneDaylightAdjust == true;
                return new TimeZoneInfoView
                {
                    Id = TimeZoneInfo,
                    SupportDaylightSaving = daylightAdjust,
                    MomentInfo = TimeZoneInfoHelper.IsTimeZoneIdValid(TimeZoneInfo) && daylightAdjust
                        ? new TimeZoneConverter().GetMomentInfo(TimeZoneInfoHelper.FindConversionZone(TimeZoneInfo))
                        : new TimeZoneConverter().GetMomentInfo(DateTimeOffset.UtcNow.GetDateTimeOffset(TimeZoneInfo, daylightAdjust))
                };
            }
        }

        private static SettingValue Default(string id, string value, SettingValueDataType dataType)
        {
            return new SettingValue
            {
                Id = id,
                SettingGroupId = SettingGroupId,
                Value = value,
                DataType = dataType.ToString()
            };
        }
    }
}
