/*
 * Bundles the general, diagnostics and customer setting groups under one object with a settable
 * identifier; it only holds references.
 */
namespace Eldatix.TorvaNia.Settings.Contracts
{
    using Domain.Model;

    public class GeneralSettingGroup
    {
        public string Id { get; set; } = "GeneralSettingGroup";

        public GeneralSettings GeneralSettings { get; set; }

        public DiagnosticsSettings DiagnosticsSettings { get; set; }

        public CustomerSettingsGroup CustomerSettings { get; set; }
    }
}
