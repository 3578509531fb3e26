/*
 * Writes the platform's runtime configuration files during installation, but only when the planner
 * reports package deployment. It first copies two embedded JSON resources into the
 * application-data folder, enriching SetupData.json with per-application settings and SQL database
 * names. It then collects every "*.Desktop.config" file under the platform, modules and
 * platform-tools data folders and writes each one beside itself without the profile segment. All
 * output goes through one substitution routine that fills placeholders with folder paths,
 * installer settings, SQL connection details, startup groups and discovery upstreams. Any existing
 * target file is deleted and rewritten.
 */
namespace Eldatix.CD.Manager.Installation.Steps {
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Text.RegularExpressions;
	using Common.Helpers;
	using Configuration;
	using Deployment.Contract.Module;
	using Extensions;
	using Localization;
	using Logging;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using Pkg.Downloader.DependencyWalker;
	using Planner;

	internal class PreparePlatformDataStep : InstallerStep
	{

		public PreparePlatformDataStep(IInstallerContext context)
			: base(context)
		{
		}

		public override void Plan()
		{
			// The step is enabled only when at least one package will be deployed, since the
			// generated files serve deployed packages.
			this.IsEnabled = this.Context.InstallationPlanner.WillBeAnyPackageDeployed;
		}

		internal override int GetProcessStepsCount()
		{
			// One progress step, matching the single OnProgress call in ExecuteInternal.
			return 1;
		}

		protected override void ExecuteInternal()
		{
			this.OnProgress(LocalizedStrings.UpdatingConfiguration);

			this.CopyEnvironmentFile("Environment.json");
			// Only SetupData.json receives the application and SQL settings; Environment.json gets
			// placeholder substitution alone.
			this.CopyEnvironmentFile("SetupData.json", true);

			var files = new List<FileInfo>();
			// Only the "Desktop" profile is collected, and all three folders are gathered into the
			// list before any file is written.
			files.AddRange(this.GetConfigFilesFromFolder(PlatformFoldersHelper.GetDataFolder(PlatformFolders.Platform), "Desktop"));
			files.AddRange(this.GetConfigFilesFromFolder(PlatformFoldersHelper.GetDataFolder(PlatformFolders.Modules), "Desktop"));
			files.AddRange(this.GetConfigFilesFromFolder(PlatformFoldersHelper.GetDataFolder(PlatformFolders.PlatformTools), "Desktop"));

			foreach (var file in files)
			{
				this.CopyPlatformFiles(file);
			}
		}

		private void AddDatabaseSettings(JObject setupData)
		{
			// The embedded SetupData.json must contain a "Sql" object. Each requested SQL resource
			// adds a key such as "SqlServerDatabase_Main" holding its name, and a repeated alias
			// overwrites the earlier entry.
			var sqlNode = (JObject)setupData["Sql"];

			foreach (var sqlResource in this.Context.InstallationPlanner.ResourcePlannerResult.GetRequested().Where(x => x.ResourceType == PackageResourceTypes.SQL))
			{
				var key = string.Concat("SqlServerDatabase_", sqlResource.Alias);
				sqlNode[key] = sqlResource.Name;
			}
		}

		private void AddApplicationSpecificSettings(JObject setupData)
		{
			foreach (var application in this.Context.ApplicationSource.GetRequestedApplications())
			{
				var applicationSettings = new JObject();

				foreach (var configuration in application.GetApplicationConfiguration())
				{
					// Dots in keys become '#', so "Log.Level" is stored as "Log#Level".
					applicationSettings[configuration.Key.Replace(".", "#")] = configuration.Value;
				}

				// Each application gets its own object keyed by its id with the same dot
				// replacement; a repeated id replaces the earlier object.
				setupData[application.Id.Replace(".", "#")] = applicationSettings;
			}
		}

		private IEnumerable<FileInfo> GetConfigFilesFromFolder(string path, string activeProfile)
		{
			var dir = new DirectoryInfo(path);

			// A missing folder yields no files instead of throwing.
			if (!dir.Exists)
			{
				yield break;
			}

			// Matches files such as "Web.Desktop.config" in the folder and all its subfolders.
			var files = dir.GetFiles(string.Concat("*.", activeProfile, ".config"), SearchOption.AllDirectories);
			foreach (var file in files)
			{
				yield return file;
			}
		}

		private void CopyPlatformFiles(FileInfo file)
		{
			using (var sourceStream = File.OpenRead(file.FullName))
			{
				// The greedy pattern drops only the last segment before ".config":
				// "C:\data\App.Desktop.config" becomes "C:\data\App.config", and
				// "a.b.Desktop.config" becomes "a.b.config".
				var targetPath = Regex.Replace(file.FullName, @"^(.*)\.(.*)\.config$", "$1.config");
				this.ReplacePlaceHolders(sourceStream, targetPath);
			}
		}

		private void CopyEnvironmentFile(string path, bool addDynamicData = false)
		{
			// Backslashes become dots to form the manifest resource name, so "SetupData.json" maps
			// to "Eldatix.CD.Manager.Environment.SetupData.json".
			var resource = string.Concat("Eldatix.CD.Manager.Environment.", path.Replace(@"\", "."));
			var targetPath = Path.Combine(PlatformFoldersHelper.GetDataFolder(PlatformFolders.ApplicationData), path);

			using (var sourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource))
			{
				if (sourceStream == null)
				{
					throw new ApplicationException("Missing environment data file " + path);
				}

				using (var reader = new StreamReader(sourceStream))
				{
					var directoryName = Path.GetDirectoryName(targetPath);

					// GetDirectoryName returns null only for a root path, which has no directory
					// to create.
					if (directoryName != null)
					{
						DirectoryHelper.EnsureDirectoryExists(directoryName);
					}

					string data = reader.ReadToEnd();

					if (addDynamicData)
					{
						// Parsing and reserializing the JSON happens before substitution, so
						// placeholders still present in the resource survive to be replaced.
						// Values are JSON-escaped because they land inside JSON strings. The
						// return prevents a second write.
						var setupData = JObject.Parse(data);
						this.AddApplicationSpecificSettings(setupData);
						this.AddDatabaseSettings(setupData);
						string setupDataString = JsonConvert.SerializeObject(setupData);
						this.ReplacePlaceHolders(setupDataString, targetPath, true);
						return;
					}

					this.ReplacePlaceHolders(data, targetPath, true);
				}
			}
		}

		/// <summary>
		/// Config files use this overload with the default, so their values are inserted unescaped.
		/// </summary>
		private void ReplacePlaceHolders(Stream sourceStream, string targetPath, bool escapeJson = false)
		{
			using (var reader = new StreamReader(sourceStream))
			{
				var data = reader.ReadToEnd();

				this.ReplacePlaceHolders(data, targetPath, escapeJson);
			}
		}

		private void ReplacePlaceHolders(string data, string targetPath, bool escapeJson)
		{
			var configFile = new FileInfo(targetPath);

			// Deleting first makes AppendText start an empty file, so the result is an overwrite,
			// not an append.
			if (configFile.Exists)
			{
				DirectoryHelper.DeleteFile(configFile.FullName);
			}

			using (var writer = File.AppendText(targetPath))
			{
				ManagerEventSource.Log.CreateFile("Prepare platform data", targetPath);
				writer.Write(this.ReplacePlaceHolders(data, escapeJson));
			}
		}

		private string ReplacePlaceHolders(string data, bool escapeJson)
		{
			// Each call replaces every occurrence of the exact bracketed token; tokens absent from
			// the data leave it unchanged.
			data = this.ReplacePlaceHolders(data, "[ProductName]", "BrameNia", escapeJson);
			data = this.ReplacePlaceHolders(data, "[Brand]", GlobalConfiguration.Brand.Id, escapeJson);
			data = this.ReplacePlaceHolders(data, "[HostUri]", this.Context.GlobalConfiguration.InstallerSettings.ServerUrl.ToString(), escapeJson);
			data = this.ReplacePlaceHolders(data, "[DataInstallationRoot]", PlatformFoldersHelper.GetDataFolder(PlatformFolders.ApplicationShared), escapeJson);
			data = this.ReplacePlaceHolders(data, "[RepositoryFolder]", PlatformFoldersHelper.GetDataFolder(PlatformFolders.Repository), escapeJson);
			data = this.ReplacePlaceHolders(data, "[ServerHostBaseLocation]", PlatformFoldersHelper.GetDataFolder(PlatformFolders.ApplicationData), escapeJson);
			data = this.ReplacePlaceHolders(data, "[PlatformToolsFolder]", PlatformFoldersHelper.GetDataFolder(PlatformFolders.PlatformTools), escapeJson);
			data = this.ReplacePlaceHolders(data, "[LogsFolder]", PlatformFoldersHelper.GetDataFolder(PlatformFolders.Logs), escapeJson);
			data = this.ReplacePlaceHolders(data, "[ServerMode]", this.Context.GlobalConfiguration.InstallerSettings.IsServerMode.ToString(), escapeJson);
			data = this.ReplacePlaceHolders(data, "[Language]", this.Context.GlobalConfiguration.InstallerSettings.Language, escapeJson);

			ISqlResources sqlResources = new SqlResources(this.Context.InstallationPlanner.ResourcePlannerResult.GetRequested());

			// The instance value is "server" or "server\instance", for example "db01" plus
			// "SQLEXPRESS" gives "db01\SQLEXPRESS".
			data = this.ReplacePlaceHolders(data, "[SqlServerInstance]", string.IsNullOrEmpty(sqlResources.DbInstanceName) ? sqlResources.DbServerName : sqlResources.DbServerName + "\\" + sqlResources.DbInstanceName, escapeJson);
			data = this.ReplacePlaceHolders(data, "[SqlServerUser]", sqlResources.DbUsername, escapeJson);
			data = this.ReplacePlaceHolders(data, "[SqlServerPasswd]", sqlResources.DbPassword, escapeJson);
			data = this.ReplacePlaceHolders(data, "[DeleteTempFolder]", PlatformFoldersHelper.GetDataFolder(PlatformFolders.UtilityTemp), escapeJson);
			// These two values are JSON arrays meant to be inserted as raw JSON, so they are never
			// escaped.
			data = this.ReplacePlaceHolders(data, "[StartupGroups]", this.GetStartupGroups(), false);
			data = this.ReplacePlaceHolders(data, "[DiscoveryUpstream]", this.GetDiscoveryUpstream(), false);

			return data;
		}

		private string GetStartupGroups()
		{
			AbstractInstallationPlanner<IInstallerPackage>.Result packageResult = this.Context.InstallationPlanner.PackagePlannerResult;

			// Builds an array of ModuleFolder arrays ordered by ascending StartupPriority. With A
			// at priority 2 and B and C at 1, the result is [["B","C"],["A"]]. Packages without a
			// priority are left out. Downgrades and upgrades use the requested package, and
			// unchanged ones use the installed package.
			return
				JArray
				.FromObject(
					this.UnionAll(
							packageResult.ToInstall,
							packageResult.ToDowngrade.Select(p => p.Requested),
							packageResult.ToUpgrade.Select(p => p.Requested),
							packageResult.WithoutChange.Select(p => p.Installed))
						.Where(p => p.StartupPriority.HasValue)
						.GroupBy(p => p.StartupPriority.Value)
						.OrderBy(g => g.Key)
						.Select(g => g.Select(p => p.ModuleFolder).ToArray())
						.ToArray())
				.ToString();
		}

		private string GetDiscoveryUpstream()
		{
			// Registration keys such as "Discovery:0:uri" and "Discovery:0:partitionId" are
			// grouped by index into one {uri, partitionId} entry. Non-matching keys are ignored,
			// and entries from all applications are flattened into one array.
			var discoveryRegex = new Regex(@"Discovery:(?<index>\d+):(?<property>.+)");

			var upstreams = this.Context.ApplicationSource.GetRequestedApplications()
									    .Select(a => a.GetDiscoveryRegistrations()
													  .Select(dr =>
															  new
															  {
																  match = discoveryRegex.Match(dr.Key),
																  item = dr
															  })
													  .Where(i => i.match.Success)
													  .GroupBy(i => i.match.Groups["index"].Value)
													  .Select(g => new
													  {
														  uri = this.GetDiscoveryProperty(g, "uri"),
														  partitionId = this.GetDiscoveryProperty(g, "partitionId")
													  })
													  .ToArray())
									    .SelectMany(d => d)
									    .ToArray();

			return JArray.FromObject(upstreams).ToString();
		}

		private string GetDiscoveryProperty(IGrouping<string, dynamic> g, string propertyName)
		{
			// The property name is matched case-insensitively. First throws if a group lacks the
			// requested property, for example an index with a uri but no partitionId.
			return g.First(i => ((string)i.match.Groups["property"].Value).Equals(propertyName, StringComparison.OrdinalIgnoreCase)).item.Value;
		}

		private IEnumerable<T> UnionAll<T>(params IEnumerable<T>[] args)
		{
			// Chained Union yields the distinct elements of all sequences in first-seen order.
			// Aggregate needs at least one argument, and four are always passed.
			return args.Aggregate((current, accumulator) => current.Union(accumulator));
		}

		private string ReplacePlaceHolders(string data, string placeholder, string value, bool escape)
		{
			// Only the substituted value is escaped, never the surrounding data.
			return data.Replace(placeholder, escape ? value.EscapeJsonString() : value);
		}
	}
}
