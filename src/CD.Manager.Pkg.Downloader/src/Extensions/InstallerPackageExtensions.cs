using System.Collections.Generic;
using System.Linq;
using Package = Eldatix.CD.Deployment.Contract.Package;
using Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker;
using Eldatix.CD.Manager.Pkg.Repository.Contracts;

namespace Eldatix.CD.Manager.Pkg.Downloader.Extensions
{
	public static class InstallerPackageExtensions
	{
		public static IInstallerPackage ToInstallerPackage(this IPackageMetadata package, DeployMode deployMode)
		{
			return new InstallerPackage(package, deployMode);
		}

		public static Package ToPackage(this IInstallerPackage package)
		{
			return new Package(package.Id, package.Version);
		}

		public static Package ToPackage(this IPackageMetadata package)
		{
			return new Package(package.Id, package.Version);
		}

		public static void SetDeployMode(this IInstallerPackage package, DeployMode deployMode)
		{
			((InstallerPackage) package).DeployMode = deployMode;
		}

		public static void AddApplications(this IInstallerPackage package, IEnumerable<string> applications)
		{
			foreach (var application in applications)
			{
				package.Applications.Add(application);
			}
		}

		/// <summary>
		/// Where the same id and version is listed both as Module and as NugetOnly, only the Module
		/// entries are kept. Order is preserved.
		/// </summary>
		public static IEnumerable<IInstallerPackage> FilterOutPackagesWithDifferentDeployMode(this IEnumerable<IInstallerPackage> packages)
		{
			var packageList = packages.ToList();
			var modules = new HashSet<string>(packageList
				.Where(x => x.DeployMode == DeployMode.Module)
				.Select(x => $"{x.Id}.{x.Version}"));

			return packageList.Where(x => x.DeployMode == DeployMode.Module || !modules.Contains($"{x.Id}.{x.Version}"));
		}
	}
}
