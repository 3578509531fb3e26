/*
 * Classifies packages; ModuleDeployment maps each type to a deployment folder, to null, or to an
 * exception.
 */
namespace Eldatix.CD.Manager.Pkg.Repository.Contracts
{
    public enum PackageType
    {
        /// <summary>
        /// Later members take 1 through 10 in declaration order, so inserting one shifts every
        /// later value.
        /// </summary>
        Unsupported = 0,
        Application,
        Prerequisite,
        ServerModule,
        PrismModule,
        PlatformTools,
        PlatformRuntime,
        Manager,
        DesktopClientHost,
        DesktopServerHost,
        DesktopAdminClient
    }
}
