/*
 * Outcome of fetching and checking a package: usable, uninstall-only, signature problems, or
 * download failure.
 */
namespace Eldatix.CD.Manager.Applications
{
    public enum PackageState
    {
        Valid,
        ValidSupportsOnlyUninstallation,
        InvalidSignature,
        SignatureValidationError,
        DownloadError
    }
}
