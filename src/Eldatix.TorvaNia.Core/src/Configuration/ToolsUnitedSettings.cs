using Eldatix.TorvaNia.Configuration;

namespace Eldatix.TorvaNia.Configuration
{
    /// <summary>
    /// Settings is represented by <c>ToolsUnited</c>.
    /// </summary>
    public sealed class ToolsUnitedSettings : Settings<ToolsUnitedSettings>
    {
        private static ToolsUnitedSettings _settings = new ToolsUnitedSettings();

        /// <summary>
        /// Gets instance.
        /// </summary>
        /// <value></value>
        public static ToolsUnitedSettings Instance => _settings.Get();

        /// <inheritdoc />
        public ToolsUnitedSettings() : base("ToolsUnited")
        {
        }

        /// <inheritdoc />
        public override void Init()
        {
            // Adds nothing to the base behavior.
            base.Init();
        }

        /// <summary>
        /// Gets or sets base uri.
        /// </summary>
        /// <value></value>
        public string BaseUri { get; set; }

        /// <summary>
        /// Null when the "Zalvivia" subsection is absent.
        /// </summary>
        public ToolsUnitedZalviviaSettings Zalvivia { get; set; }
    }

    /// <summary>
    /// Not loaded on its own; it is only bound as part of the ToolsUnited section.
    /// </summary>
    public sealed class ToolsUnitedZalviviaSettings
    {
        /// <summary>
        /// Gets or sets base uri.
        /// </summary>
        /// <value></value>
        public string BaseUri { get; set; }

        public string User { get; set; }

        /// <summary>
        /// Bound as stored; unlike SmtpSettings.Password, it is not passed through UnprotectData.
        /// </summary>
        public string PasswordHash { get; set; }
    }
}
