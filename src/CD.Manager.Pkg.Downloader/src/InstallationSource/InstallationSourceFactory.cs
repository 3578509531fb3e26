using System;
using System.IO;
using Eldatix.CD.Deployment.Metadata;
using Eldatix.CD.Deployment.Metadata.Entities;
using Eldatix.CD.Manager.Pkg.Verification;

namespace Eldatix.CD.Manager.Pkg.Downloader.InstallationSource
{
	/// <summary>
	/// Creates the installation source for a location, checking packages with the brand's public
	/// key.
	/// </summary>
	public class InstallationSourceFactory
	{
		private const string DefaultBrand = "BrameNia";

		private readonly string _brand;
		private readonly IInstallerSettings _installerSettings;

		/// <summary>
		/// Uses the brand of the deployment environment, or the default brand when none is set.
		/// </summary>
		public static InstallationSourceFactory Default => new InstallationSourceFactory(
			string.IsNullOrEmpty(DeploymentEnvironment.Brand) ? DefaultBrand : DeploymentEnvironment.Brand);

		public InstallationSourceFactory(string brand) : this(brand, null)
		{
		}

		public InstallationSourceFactory(string brand, IInstallerSettings installerSettings)
		{
			_brand = brand;
			_installerSettings = installerSettings;
		}

		/// <summary>
		/// Only folder sources exist in this assembly; a network address fails with
		/// InstallationSourceException.
		/// </summary>
		public InstallationSource CreateInstallationSource(Uri source, DirectoryInfo localCache, bool repairMode)
		{
			if (GetSourceType(source.OriginalString) != SourceType.Folder)
			{
				throw new InstallationSourceException($"No installation source for {source.OriginalString}.");
			}

			return new FolderInstallationSource(source, localCache, PackageVerificator.FromBrand(_brand), _installerSettings);
		}

		public bool ExistsInstallationSource(string source)
		{
			return GetSourceType(source) == SourceType.Folder && Directory.Exists(source);
		}

		/// <summary>
		/// http and https addresses are network sources; everything else is a folder.
		/// </summary>
		public static SourceType GetSourceType(string source)
		{
			return Uri.TryCreate(source, UriKind.Absolute, out var uri)
			       && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
				? SourceType.Network
				: SourceType.Folder;
		}
	}
}
