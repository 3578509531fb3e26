/*
 * Adds the package type to package metadata. Id, version and the dependency set are taken from an
 * existing metadata instance, and that set object is shared, not copied.
 */
using System.Diagnostics;
using Eldatix.CD.Manager.Pkg.Repository.Contracts;

namespace Eldatix.CD.Manager.Pkg.Repository
{
    [DebuggerDisplay("{GetType().Name}: {Id} {Version} ({PackageType})")]
    public class AdvancedPackageMetadata : PackageMetadata
    {
        internal AdvancedPackageMetadata(PackageMetadata packageMetadata, PackageType packageType)
            : base(packageMetadata.Id, packageMetadata.Version, packageMetadata.DeclaredDependencies)
        {
            PackageType = packageType;
        }

        public PackageType PackageType { get; }
    }
}
