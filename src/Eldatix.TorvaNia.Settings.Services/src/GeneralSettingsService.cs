/*
 * Loads and saves the general and customer setting groups and exposes the time zone and first
 * weekday from them. Saving computes which values changed, passes them to the schedule service,
 * and only then persists them through ISettingGroupService.
 */
namespace Eldatix.TorvaNia.Settings.Services
{
    using System;
    using Contracts;
    using Domain.Model;
    using TorvaNia.Tasks.Contracts;

    public class GeneralSettingsService : IGeneralSettingsService
    {
        private readonly ISettingGroupService _settingGroupService;
        private readonly IScheduleService _scheduleService;

        public GeneralSettingsService(ISettingGroupService settingGroupService, IScheduleService scheduleService)
        {
            _settingGroupService = settingGroupService;
            _scheduleService = scheduleService;
        }

        public GeneralSettingGroup GetGeneralSettingGroup()
        {
            // Both groups are read on every call; the SettingGroup rows come from the shared
            // cache, but their values are queried fresh.
            var generalSettingGroup = new GeneralSettingGroup
            {
                GeneralSettings = _settingGroupService.Get("GeneralSettings",
                    (group, values) => new GeneralSettings(group, values)),

                CustomerSettings = _settingGroupService.Get("CustomerSettingsGroup",
                        (group, values) => new CustomerSettingsGroup(group, values))
            };

            return generalSettingGroup;
        }

        public void UpdateGeneralSettingsGroup(GeneralSettingGroup @group)
        {
            // The difference is taken before anything is saved, so "updated" holds only values
            // that are new or changed against the database.
            var (existing, updated) = this._settingGroupService.GetUpdateValues(@group.GeneralSettings);

            // The schedule service gets the changed values before they are written, while the
            // stored values still reflect the old state.
            this._scheduleService.Update(@group.GeneralSettings, updated);
            this._settingGroupService.Update(@group.GeneralSettings, existing, updated);
        }

        public TimeZoneInfoView CurrentTimeZone()
        {
            return this.GetGeneralSettingGroup().GeneralSettings.CurrentTimeZoneInfo;
        }

        public DayOfWeek FirstDayOfWeek()
        {
            // The stored text must be a DayOfWeek name such as "Monday" (giving DayOfWeek.Monday).
            // Text that Enum.Parse cannot read throws.
            return (DayOfWeek)Enum.Parse(typeof(DayOfWeek), this.GetGeneralSettingGroup().GeneralSettings.FirstDayOfWeek);
        }
    }
}
