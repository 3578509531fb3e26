/*
 * Pairs a DiagnosticsSettings instance with a settable identifier whose default is a fixed string.
 */
namespace Eldatix.TorvaNia.Settings.Contracts
{
    using Domain.Model;

    public class DiagnosticsSettingGroup
    {
        public string Id { get; set; } = "DiagnosticsSettingGroup";

        public DiagnosticsSettings DiagnosticsSettings { get; set; }
    }
}
