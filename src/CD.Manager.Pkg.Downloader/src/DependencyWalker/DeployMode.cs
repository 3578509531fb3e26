/*
 * Names the two deploy modes passed to package lookups and carried by installer packages.
 */
namespace Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker
{
    public enum DeployMode
    {
        Module,
        NugetOnly
    }
}
