/*
 * Resolves the requested packages against an installation source. It downloads into the local
 * cache any that are missing, or all of them when downloads are forced, verifies the ones already
 * cached, and reads the result back from a repository over that cache. Duplicate requests are
 * merged by Id and Version. Downloads run one by one or all at once depending on the settings, and
 * the first failure found is wrapped in PackageDownloaderException.
 */
using Eldatix.CD.Deployment.Contract;
using Eldatix.CD.Deployment.Metadata.Entities;
using Eldatix.CD.Manager.Logging;
using Eldatix.CD.Manager.Pkg.Downloader.Exceptions;
using Eldatix.CD.Manager.Pkg.Downloader.InstallationSource;
using Eldatix.CD.Manager.Pkg.Repository;
using Eldatix.CD.Manager.Pkg.Repository.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.CD.Manager.Pkg.Downloader.PackageDownloader
{
	public class PackageDownloader : IPackageDownloader
	{
		private readonly InstallationSource.InstallationSource _installationSource;
		private readonly IPackageRepository _packageRepository;
		private readonly IInstallerSettings _installerSettings;
		private readonly bool _alwaysDownloadPackage;

		public PackageDownloader(InstallationSource.InstallationSource installationSource) : this(installationSource, null, false)
		{ }

		public PackageDownloader(InstallationSource.InstallationSource installationSource, IInstallerSettings installerSettings, bool alwaysDownloadPackage)
		{
			_installationSource = installationSource;
			// Uses the same folder that the source downloads into, so Exists and GetPackage see
			// newly downloaded files.
			_packageRepository = PackageRepository.FromLocalPath(_installationSource.LocalRepositoryCache);
			_installerSettings = installerSettings;
			_alwaysDownloadPackage = alwaysDownloadPackage;
		}

		public void Download(IEnumerable<Deployment.Contract.Package> packages, CancellationToken cancellationToken = default(CancellationToken))
		{
			PackageDownloaderEventSource.Log.PackageDownloadFromInstallationSource(_alwaysDownloadPackage);

			// Requests with the same Id (compared case-sensitively) and the same Version are
			// downloaded once.
			var packageSet = new HashSet<Deployment.Contract.Package>(packages, new PackageComparer());

			// The comparison with true sends a null settings object to the parallel branch.
			if (_installerSettings?.SequentialPackageDownload == true)
			{
				foreach (Deployment.Contract.Package package in packageSet)
				{
					cancellationToken.ThrowIfCancellationRequested();

					var downloadTask = DownloadPackageAsync(package, cancellationToken);
					try
					{
						// Cancellation makes WaitAll throw OperationCanceledException, which is
						// not caught. The AggregateException is swallowed only for a faulted task,
						// so that it can be rethrown below with the package Id.
						Task.WaitAll(new[] {downloadTask}, cancellationToken);
					}
					catch (AggregateException) when (downloadTask.IsFaulted)
					{
					}
					if (downloadTask.IsFaulted)
					{
						throw new PackageDownloaderException("Failed to download latest package of: " + package.Id + ".", downloadTask.Exception);
					}
				}
			}
			else
			{
				// Each call runs synchronously up to its first await, so FindPackage runs in turn
				// for each package while the list is built. A "not found" error still ends up as a
				// faulted task, not as an exception thrown from Select.
				List<Task<IPackageMetadata>> tasks = packageSet.Select(i => DownloadPackageAsync(i, cancellationToken)).ToList();
				try
				{
					Task.WaitAll(tasks.Cast<Task>().ToArray(), cancellationToken);
				}
				catch (AggregateException) when (tasks.Any(x => x.IsFaulted))
				{
				}
				// Only the first faulted task in set order is reported. Its index matches
				// ElementAt because both come from enumerating the same unchanged HashSet.
				Task<IPackageMetadata> taskWithException = tasks.FirstOrDefault(x => x.IsFaulted);
				if (taskWithException != null)
				{
					throw new PackageDownloaderException("Failed to download latest package of: " + packageSet.ElementAt(tasks.IndexOf(taskWithException)).Id + ".", taskWithException.Exception);
				}
			}

		}

		private async Task<IPackageMetadata> DownloadPackageAsync(Deployment.Contract.Package package, CancellationToken cancellationToken)
		{
			// Passing the version as both bounds pins the exact version; a null version passes
			// null for both bounds.
			var metadata = _installationSource.FindPackage(package.Id, package.Version, package.Version);

			if (metadata == null)
			{
				// Gives "Package Foo 1.2 not found." when a version was given, and "Package Foo
				// not found." when it was not.
				var bag = (package.Version != null) ? $"{package.Id} {package.Version}" : package.Id;
				throw new PackageDownloaderException($"Package {bag} not found.");
			}

			cancellationToken.ThrowIfCancellationRequested();
			
			if (_alwaysDownloadPackage || !_packageRepository.Exists(metadata.Id, metadata.Version))
			{
				await _installationSource.DownloadPackageAsync(metadata.FileName, metadata.FileSize, cancellationToken);
			}
			else
			{
				_installationSource.VerifyPackage(metadata.FileName);
			}

			cancellationToken.ThrowIfCancellationRequested();

			// Looks the package up by the requested Id and Version, not by the metadata returned
			// from the source.
			return _packageRepository.GetPackage(package.Id, package.Version);
		}

		private class PackageComparer : IEqualityComparer<Deployment.Contract.Package>
		{
			public bool Equals(Deployment.Contract.Package x, Deployment.Contract.Package y)
			{
                // Two null packages count as equal, and a null never equals a non-null package.
                return (x == null && y == null) ||
                    (x != null && y != null && string.Equals(x.Id, y.Id) && Equals(x.Version, y.Version));
			}

			public int GetHashCode(Deployment.Contract.Package obj)
			{
				unchecked
				{
					// Multiplying by 397 spreads the Id hash before the XOR; unchecked lets the
					// product wrap on overflow instead of throwing, and a null package hashes to
					// 0.
					return ((obj?.Id.GetHashCode() ?? 0) * 397) ^ (obj?.Version?.GetHashCode() ?? 0);
				}
			}
		}
	}
}
