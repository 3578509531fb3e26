/*
 * Installation states an application can be in, or be planned for, each with a Description
 * attribute holding readable text, from not installed through upgrade, removal, modification and
 * staged.
 */
using System.ComponentModel;

namespace Eldatix.CD.Manager.Applications
{
    public enum ApplicationInstallationState
    {
        [Description("Not installed")]
        NotInstalled,
        [Description("Allready installed")]
        Installed,
        [Description("Fresh installation")]
        ToBeInstalled,
        [Description("Upgrade")]
        ToBeUpgraded,
        [Description("Uninstallation")]
        ToBeRemoved,
        [Description("Modification")]
        ToBeModified,
        [Description("Staged")]
        Staged
    }
}
