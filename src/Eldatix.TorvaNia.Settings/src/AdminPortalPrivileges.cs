/*
 * Holds six boolean permission flags for admin portal areas and actions, extending Privileges;
 * every flag is a plain settable property with no logic.
 */
namespace Eldatix.TorvaNia.Settings
{
    using Domain.Model;
    using Domain.Model.AccessControl;

    public class AdminPortalPrivileges : Privileges
    {
        public bool CanAccessGeneralSettings { get; set; }
        public bool CanAccessDiagnostics { get; set; }
        public bool CanAccessIntegrations { get; set; }
        public bool CanRunTasks { get; set; }
        public bool CanAccessEventLog { get; set; }
        public bool CanAccessDashboard { get; set; }
    }
}
