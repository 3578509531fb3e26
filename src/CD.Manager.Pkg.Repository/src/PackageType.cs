/*
 * Kinds of package that GetPackageType tells apart. Unsupported comes first, so
 * default(PackageType) is Unsupported.
 */
namespace Eldatix.CD.Manager.Pkg.Repository
{
    public enum PackageType
    {
        Unsupported,
        Application,
        ServerModule,
        PrismModule,
        PlatformTools,
        PlatformRuntime,
        Manager,
        DesktopClientHost,
        DesktopServerHost,
        DesktopAdminClient,
    }
}
