/*
 * Builds ModuleEntry values for packages by pairing a module folder name with the deployment
 * folder that ModuleDeployment picks for the package type.
 */
using Eldatix.CD.Manager.Common.ScriptExecutor;
using Eldatix.CD.Manager.Pkg.Repository.Contracts;
using Eldatix.CD.Manager.Pkg.Repository.Helpers;

using static Eldatix.CD.Manager.Common.ScriptExecutor.ModuleScriptsExecutor;


namespace Eldatix.CD.Manager.Pkg.Repository.Extensions
{
	///<summary>
	/// Collection of extensions methods to make working with <see cref="IPackageMetadata"/> and related objects easier.
	/// </summary>
	public static class PackageExtensions
	{
		public static ModuleEntry ToModuleEntry(this IPackageMetadata package)
		{
			// The folder name is IdWithVersion, so a PackageMetadata with id Foo and version 1.2
			// gives Foo.1.2.
			return ToModuleEntry(package.IdWithVersion, package.PackageType);
		}


		public static ModuleEntry ToModuleEntry(string moduleFolder, PackageType packageType)
		{
			string destinationLocation = ModuleDeployment.GetDestinationLocation(packageType);

            // Manager and Application have no destination and give null; Unsupported throws inside
            // GetDestinationLocation.
            if (destinationLocation == null)
                return null;

            return new ModuleEntry(moduleFolder, destinationLocation);
        }
	}
}
