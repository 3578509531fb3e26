
/*
 * Binds the ToolsUnited section, including an optional nested Zalvivia subsection with its own
 * base URI, user and password hash.
 */
namespace Eldatix.TorvaNia.Configuration
{
    public sealed class ToolsUnitedSettings : Settings<ToolsUnitedSettings>
    {
        private static ToolsUnitedSettings _settings = new ToolsUnitedSettings();

        public static ToolsUnitedSettings Instance => _settings.Get();

        public ToolsUnitedSettings() : base(sectionName: "ToolsUnited" )
        {
        }

        /// <summary>
        /// Only defers to the empty base hook.
        /// </summary>
        public override void Init()
        {
            base.Init();
        }

        public string BaseUri { get; set; }

        /// <summary>
        /// Null when the section has no Zalvivia entry.
        /// </summary>
        public ToolsUnitedZalviviaSettings Zalvivia { get; set; }
    }

    /// <summary>
    /// Bound from the Zalvivia child keys. PasswordHash is stored as read, with no UnprotectData
    /// step like the one in SmtpSettings or MongoDbSettings.
    /// </summary>
    public sealed class ToolsUnitedZalviviaSettings
    { 
        public string BaseUri { get; set; }

        public string User { get; set; }

        public string PasswordHash { get; set; }
    }
}
