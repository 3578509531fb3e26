/*
 * Reads and saves the diagnostics setting group by delegating to ISettingGroupService under the
 * group id that DiagnosticsSettings defines.
 */
using Eldatix.TorvaNia.Settings.Contracts;

namespace Eldatix.TorvaNia.Settings.Services
{
    public class DiagnosticsSettingsService : IDiagnosticsSettingsService
    {
        private readonly ISettingGroupService _settingGroupService;

        public DiagnosticsSettingsService(ISettingGroupService settingGroupService)
        {
            _settingGroupService = settingGroupService;
        }

        public DiagnosticsSettingGroup GetDiagnosticsSettingGroup()
        {
            // The factory lambda turns the cached group and its freshly queried values into a
            // typed DiagnosticsSettings.
            var diagnosticsSettingGroup = new DiagnosticsSettingGroup
            {
                DiagnosticsSettings = _settingGroupService.Get(DiagnosticsSettings.SettingGroupId,
                    (group, values) => new DiagnosticsSettings(group, values))
            };
            return diagnosticsSettingGroup;
        }

        public void UpdateDiagnosticsSettingsGroup(DiagnosticsSettingGroup @group)
        {
            // Update(group, id) compares against the stored values and writes only the ones that
            // are new or whose Value changed.
            _settingGroupService.Update(@group.DiagnosticsSettings, @group.DiagnosticsSettings.Id);
        }
    }
}
