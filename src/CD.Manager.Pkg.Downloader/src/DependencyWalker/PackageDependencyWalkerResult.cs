/*
 * Binds the generic walker result to installer packages and dependencies; the constructor hands
 * packages and errors to the base.
 */
using Eldatix.CD.Manager.Pkg.Repository.Contracts;

namespace Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker
{
    public class PackageDependencyWalkerResult : DependencyWalkerResult<IInstallerPackage, IDependency, string>
    {
        public PackageDependencyWalkerResult(IInstallerPackage[] resources, ResolveError[] errors) : base(resources, errors)
        {
        }
    }
}
