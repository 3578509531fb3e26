/*
 * Exposes one flag telling callers whether the process runs in server mode.
 */
namespace Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker
{
    public interface IConfigurationProvider
    {
        bool IsServerMode { get; }
    }
}
