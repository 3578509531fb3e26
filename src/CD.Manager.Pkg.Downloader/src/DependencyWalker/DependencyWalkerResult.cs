/*
 * Fixes the generic walker result to package metadata resources, Dependency requests and string
 * keys, handing resources and errors to the base class.
 */
using Eldatix.CD.Manager.Pkg.Repository;

namespace Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker
{
    public class DependencyWalkerResult : DependencyWalkerResult<AdvancedPackageMetadata, Dependency, string>
    {
        public DependencyWalkerResult(bool success, AdvancedPackageMetadata[] resources, ResolveError[] errors) 
            : base(resources, errors)
        {
        }

    }
}
