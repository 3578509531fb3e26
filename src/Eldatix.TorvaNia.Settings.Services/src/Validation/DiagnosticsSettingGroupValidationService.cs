/*
 * Validates diagnostics setting groups by reusing the general setting group validation, with the
 * setting value validator and group service passed to the base class.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Settings.Contracts.Validation;

namespace Eldatix.TorvaNia.Settings.Services.Validation
{
    public class DiagnosticsSettingGroupValidationService : SettingGroupValidationService, IDiagnosticsSettingGroupValidationService
    {
        public DiagnosticsSettingGroupValidationService(ISettingValueValidationService settingValueValidationService, ISettingGroupService settingGroupService) : base(settingValueValidationService, settingGroupService)
        {
        }

        /// <summary>
        /// Typed entry point for DiagnosticsSettings; it forwards to the base check unchanged, so
        /// diagnostics add no rules here.
        /// </summary>
        public EntityValidationResult ValidateBeforeUpdate(string id, DiagnosticsSettings settings)
        {
            return base.ValidateBeforeUpdate(id, settings);
        }
    }
}
