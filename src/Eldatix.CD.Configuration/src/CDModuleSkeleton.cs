/*
 * Computes where a module's files live under its PackageRoot directory, without checking that any
 * of them exist. The loader decides how a missing file is reported.
 */
using System;
using System.IO;
using Eldatix.CD.IO;

namespace Eldatix.CD.Configuration
{
	public sealed class CDModuleSkeleton
	{
		public CDModuleSkeleton(DirectoryInfo location)
		{
			if (location == null) throw new ArgumentNullException(nameof(location));
            Location = location;
			PackageRoot = location.GetDirectory("PackageRoot");

			ManifestFile = PackageRoot.GetFile(@"ModuleManifest.xml");
			EventSourcesFile = PackageRoot.GetFile(@"EventSources.json");
			DevelopmentFile = PackageRoot.GetFile(@"Development.json");
			ProfilesDirectory = PackageRoot.GetDirectory(@"Config\Profiles");
			SettingsFile = PackageRoot.GetFile(@"Config\Settings.json");
		}

		public DirectoryInfo Location { get; }

        public DirectoryInfo PackageRoot { get; }

		public FileInfo DevelopmentFile { get; }

		public FileInfo EventSourcesFile { get; }

		public DirectoryInfo ProfilesDirectory { get; }

		public FileInfo ManifestFile { get; }

		public FileInfo SettingsFile { get; }

		/// <summary>
		/// Profile files are named after the profile, so "Default" maps to Default.json in
		/// ProfilesDirectory. A null name throws.
		/// </summary>
		public FileInfo GetProfile(string name)
		{
			if (name == null) throw new ArgumentNullException(nameof(name));
			return ProfilesDirectory.GetFile(name + ".json");
		}
	}
}
