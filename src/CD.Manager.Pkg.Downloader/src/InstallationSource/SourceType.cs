/*
 * Kinds of installation source: a folder or a network location.
 */
namespace Eldatix.CD.Manager.Pkg.Downloader.InstallationSource
{
    public enum SourceType
    {
        Folder,
        Network
    }
}
