/*
 * Maps repository package metadata to a deployment contract Package, copying the id and the
 * version as text.
 */
using Eldatix.CD.Deployment.Contract;
using Eldatix.CD.Manager.Pkg.Repository;

namespace Eldatix.CD.Manager.Pkg.Downloader
{
    static class PackageMetadataExtensions
    {
        public static Package ToPackage(this PackageMetadata package)
        {
            // A null Version yields a null VersionString instead of throwing.
            return new Package
            {
                Id = package.Id,
                VersionString = package.Version?.ToString()
            };
        }
    }
}
