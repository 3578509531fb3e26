/*
 * Serves packages from a folder given as a file URI. Manifest lookup, package lookup and the
 * latest-application list go to a file-system package repository built over that folder. A
 * "download" copies the file into the local cache folder, unless the cache is the same folder as
 * the source.
 */
using Eldatix.AP.Store.Common.Tracking;
using Eldatix.CD.Deployment.Metadata.Entities;
using Eldatix.CD.Manager.Pkg.Repository;
using Eldatix.CD.Manager.Pkg.Repository.Contracts;
using Eldatix.CD.Manager.Pkg.Verification;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.CD.Manager.Pkg.Downloader.InstallationSource
{
	class FolderInstallationSource : InstallationSource
	{
		/// <summary>
		/// The directory check runs on every access, so a source folder that disappears after
		/// construction shows up as DirectoryNotFoundException on the next operation rather than at
		/// construction.
		/// </summary>
		private IPackageRepository FileSystemPackageRepository
		{
			get
			{
				if (!Directory.Exists(_fileSystemPackageRepository.Source))
				{
					throw new DirectoryNotFoundException($"Folder {_fileSystemPackageRepository.Source} doesn't exists.");
				}
			
				return _fileSystemPackageRepository;

			}
		}

		private readonly IPackageRepository _fileSystemPackageRepository;

		public FolderInstallationSource(Uri source, DirectoryInfo localCache, IPackageVerificator packageVerificator, IInstallerSettings installerSettings)
			: base(source, packageVerificator, installerSettings)
		{
			if (localCache == null)
				throw new ArgumentNullException(nameof(localCache));

			if (source == null)
				throw new ArgumentNullException(nameof(source));

			// Uri.IsFile is true only for the file scheme, which includes local and UNC paths; any
			// other scheme is rejected here.
			if (!source.IsFile)
			{
				throw new InstallationSourceException("Folder installation source must not have file path " + source.OriginalString + " as source.");
			}

			// Fixed at construction, so the base class downloads into and verifies against this
			// folder for the whole life of the instance.
			LocalRepositoryCache = localCache.FullName;
			_fileSystemPackageRepository = PackageRepository.FromLocalPath(source.OriginalString);
		}

		public override SourceType SourceType => SourceType.Folder;

		protected override T DoFindManifest<T>(string id, Version version)
		{
			return FileSystemPackageRepository.FindManifest<T>(id, version);
		}

		protected override IPackageMetadata DoFindPackage(string id, Version minVersion = null, Version maxVersion = null)
		{
			return FileSystemPackageRepository.FindPackage(id, minVersion, maxVersion);
		}

		protected override IEnumerable<IPackageMetadata> DoGetLatestApplications()
		{
			return FileSystemPackageRepository.GetLatestApplications();
		}

		protected override Task DoDownloadPackageAsync(string fullName, CancellationToken cancellationToken)
		{
			// Full paths are compared case-insensitively, so a source of C:\Pkgs and a cache of
			// c:\pkgs count as the same folder, and the file is left in place instead of being
			// copied onto itself.
			if (!String.Equals(Path.GetFullPath(FileSystemPackageRepository.Source), Path.GetFullPath(LocalRepositoryCache), StringComparison.InvariantCultureIgnoreCase))
			{
				// Only the file name of the target is used to find the file in the source root;
				// overwrite is true, so a stale cached copy is replaced.
				File.Copy(Path.Combine(FileSystemPackageRepository.Source, Path.GetFileName(fullName)), fullName, true);
			}

			// The copy above runs synchronously, so the returned task is already complete.
			return Task.FromResult(new object());
		}

		public override string LocalRepositoryCache { get; }

		/// <summary>
		/// A folder source has nowhere to publish a summary, so this does nothing.
		/// </summary>
		public override void TryPublishInstallationSummary(InstallationSummaryTrackingData installationSummary)
		{
			return;
		}
	}
}
