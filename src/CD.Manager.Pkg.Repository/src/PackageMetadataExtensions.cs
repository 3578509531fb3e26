/*
 * Converts package metadata and declared dependencies into deployment contract Package objects,
 * each with an id and a version string.
 */
using Eldatix.CD.Deployment.Contract;

namespace Eldatix.CD.Manager.Pkg.Repository
{
    public static class PackageMetadataExtensions
    {
        public static Package ToPackage(this PackageMetadata packageMetadata)
        {
            return new Package
            {
                Id = packageMetadata.Id,
                VersionString = packageMetadata?.Version?.ToString(),
            };
        }

        /// <summary>
        /// Only the lower bound becomes the version string, and MaxVersion is dropped. A null
        /// MinVersion gives a null VersionString.
        /// </summary>
        public static Package ToPackage(this PackageMetadata.DeclaredDependency declaredDependency)
        {
            return new Package
            {
                Id = declaredDependency.Id,
                VersionString = declaredDependency?.MinVersion?.ToString(),
            };
        }
    }
}
