/*
 * Kind of change applied to an installation: install, upgrade or uninstall.
 */
namespace Eldatix.CD.Manager.Repositories
{
    public enum InstallationState
    {
        Install,
        Upgrade,
        Uninstall
    }
}
