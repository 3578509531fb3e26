using System.Collections.Generic;
using System.Linq;
using Eldatix.CD.Manager.Common.ScriptExecutor;
using Eldatix.CD.Manager.Extensions;
using Eldatix.CD.Manager.ModuleScripts;
using Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker;
using Eldatix.CD.Manager.Pkg.Repository;
using Eldatix.CD.Manager.Planner;
using PackagePlannerResult = Eldatix.CD.Manager.Planner.AbstractInstallationPlanner<Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker.IInstallerPackage>.Result;

namespace Eldatix.CD.Manager.Installation.Steps
{
	internal class PrepareModuleScriptsStep : InstallerStep
	{
		public PrepareModuleScriptsStep(IInstallerContext context)
			: base(context) { }

		internal override int GetProcessStepsCount()
		{
			return 0;
		}

		protected override void ExecuteInternal()
		{
			if (this.Context.InstallationPlanner.IsRepairMode)
			{
				// Repair selects every server-deployed package, without the server-module type
				// check used for install.
				this.Context.ModuleRepairScriptExecutor = CreateScriptExecutor(result => result.GetToInstall().Where(x => x.DeployMode == DeployMode.Module), ScriptType.Repair);
			}
			else
			{
				this.Context.ModuleInstallScriptExecutor = CreateScriptExecutor(result => result.GetToInstall().Where(x => x.PackageType.IsServerModulePackage() && x.DeployMode == DeployMode.Module), ScriptType.Install);

				this.Context.ModulePostInstallScriptExecutor = CreateScriptExecutor(result => result.GetToInstall().Where(x => x.PackageType.IsServerModulePackage() && x.DeployMode == DeployMode.Module), ScriptType.PostInstall);
			}

			// Uninstall scripts are prepared in both modes, each module running in its own
			// temporary directory.
			this.Context.ModuleUninstallScriptExecutor = CreateScriptExecutor(result => GetPackagesToProcessUninstallScripts(result).Where(x => x.PackageType.IsServerModulePackage() && x.DeployMode == DeployMode.Module), ScriptType.Uninstall, true);
		}

		
		/// <summary>
		/// Create Module Scripts  executor for the provided package set
		/// </summary>
		/// <param name="getPackages">Function for getting list of packages</param>
		/// <param name="scriptType">What script type to read from packages</param>
		/// <param name="runInTempDir">Should run each module script in its own temp dir, to avoid path intersection</param>
		/// <returns>Initialized module script executor</returns>
		private ModuleScriptsExecutor CreateScriptExecutor(System.Func<PackagePlannerResult, IEnumerable<IInstallerPackage>> getPackages, ScriptType scriptType, bool runInTempDir = false)
		{
			// Packages that give no module entry are dropped.
			var modules = getPackages(Context.InstallationPlanner.PackagePlannerResult)
				.Select(x => x.ToModuleEntry())
				.Where(x => x != null)
				.ToArray();

			// Scripts receive no extra arguments.
			var result = new ModuleScriptsExecutor(runInTempDir, scriptType, new IArgument[0], modules);
			return result;
		}
		
		/// <summary>
		/// Selects needed list of packages to process uninstall scripts
		/// </summary>
		/// <param name="result">Installation Planner result to read packages data</param>
		private IEnumerable<IInstallerPackage> GetPackagesToProcessUninstallScripts(PackagePlannerResult result)
		{
			var installingManifests = result.GetToInstall()
				.Select(x =>
				{
					// The manifest is parsed while the stream is open; ToArray reads each manifest
					// once, here, rather than on every enumeration.
					using (var strm = this.Context.InstallationSource.GetManifestStream(x.Id, x.Version))
					{
						// A package without a manifest stream yields null, which the alias query
						// below skips.
						return strm != null
							? Eldatix.CD.Manager.ModuleScripts.ManifestFactory.FromStream(strm)
							: null;
					}
				})
				.ToArray();

			string[] installedModulesAliases = installingManifests
				.Where(x => x?.PackageAliases != null)
				.SelectMany(x => x.PackageAliases)
				.Distinct()
				.ToArray();

			// Ordinal, case-sensitive match: a package is kept only if its id equals no alias
			// declared by any installing manifest.
			return result.GetToUninstall()
				.Where(x => !installedModulesAliases.Any(alias => string.Equals(alias, x.Id)));
		}
	}
}
