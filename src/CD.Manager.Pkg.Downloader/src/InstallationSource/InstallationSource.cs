/*
 * Base class for package sources. Its public methods wrap the abstract Do* methods that subclasses
 * implement, adding start, success and failure events. On failure they log the exception and
 * rethrow it unchanged. Downloads go into LocalRepositoryCache under an exponential-backoff retry
 * policy, and each download attempt is followed by package verification. Manifests are then read
 * from that cache, not from the source.
 */
using Eldatix.AP.Store.Common.Tracking;
using Eldatix.CD.Deployment.Metadata.Entities;
using Eldatix.CD.Manager.Common.Helpers;
using Eldatix.CD.Manager.Logging;
using Eldatix.CD.Manager.Pkg.Downloader.InstallationSource.RetryPolicy;
using Eldatix.CD.Manager.Pkg.Repository;
using Eldatix.CD.Manager.Pkg.Repository.Contracts;
using Eldatix.CD.Manager.Pkg.Verification;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Practices.EnterpriseLibrary.TransientFaultHandling;
using TimeSpan = System.TimeSpan;

namespace Eldatix.CD.Manager.Pkg.Downloader.InstallationSource
{
	public abstract class InstallationSource
	{
		/// <summary>
		/// Built once in the constructor and shared by every download made through this instance.
		/// </summary>
		private readonly RetryPolicy<TransientErrorDetectionStrategy> _retryPolicy;
		/// <summary>
		/// A new GUID for each instance, so two sources created in the same process have different
		/// session IDs.
		/// </summary>
		public string SessionId { get; }

		protected readonly IPackageVerificator PackageVerificator;
		protected readonly IInstallerSettings InstallerSettings;

		public Uri Source { get; }

		public abstract SourceType SourceType { get; }
		public abstract string LocalRepositoryCache { get; }

		protected InstallationSource(Uri source, IPackageVerificator packageVerificator, IInstallerSettings installerSettings)
		{
			Source = source;
			PackageVerificator = packageVerificator;
			InstallerSettings = installerSettings;
			SessionId = Guid.NewGuid().ToString();
			// InstallerSettings is assigned before this call because the retry count comes from
			// it. The backoff uses a minimum of 1s, a maximum of 10s and a delta of 5s.
			var downloadRetryStrategy = new ExponentialBackoff(
				GetPackageDownloadRetryCountInstallerSettings(),
				TimeSpan.FromSeconds(1),
				TimeSpan.FromSeconds(10),
				TimeSpan.FromSeconds(5)
			);
			_retryPolicy = new RetryPolicy<TransientErrorDetectionStrategy>(downloadRetryStrategy);
		}

		/// <summary>
		/// All three lookup methods use the same pattern: start a stopwatch, log the start, call
		/// the subclass, and log success or the full exception text before rethrowing with throw so
		/// the stack trace is kept.
		/// </summary>
		public IEnumerable<IPackageMetadata> GetLatestApplications()
		{
			var sw = Stopwatch.StartNew();
			PackageDownloaderEventSource.Log.GetLatestApplications();

			try
			{
				var res = DoGetLatestApplications();
				PackageDownloaderEventSource.Log.GetLatestApplicationsSuccess(sw);
				return res;
			}
			catch (Exception e)
			{
				PackageDownloaderEventSource.Log.GetLatestApplicationsFailed(e.ToString(), sw);
				throw;
			}
		}

		protected abstract IEnumerable<IPackageMetadata> DoGetLatestApplications();

		public T FindManifest<T>(string id, Version version) where T : class
		{
			var sw = Stopwatch.StartNew();
			PackageDownloaderEventSource.Log.FindManifest(id, version);
			try
			{
				// A null result from the subclass is returned as is and still logged as success.
				T res = DoFindManifest<T>(id, version);
				PackageDownloaderEventSource.Log.FindManifestSuccess(id, version, sw);
				return res;
			}
			catch (Exception e)
			{
				PackageDownloaderEventSource.Log.FindManifestFailed(id, version, e.ToString(), sw);
				throw;
			}
		}

		protected abstract T DoFindManifest<T>(string id, Version version) where T : class;

		public IPackageMetadata FindPackage(string id, Version minVersion = null, Version maxVersion = null)
		{
			var sw = Stopwatch.StartNew();
			PackageDownloaderEventSource.Log.FindPackage(id, minVersion, maxVersion);
			try
			{
				var res = DoFindPackage(id, minVersion, maxVersion);
				PackageDownloaderEventSource.Log.FindPackageSuccess(id, minVersion, maxVersion, sw);
				return res;
			}
			catch (Exception e)
			{
				PackageDownloaderEventSource.Log.FindPackageFailed(id, minVersion, maxVersion, e.ToString(), sw);
				throw;
			}
		}

		protected abstract IPackageMetadata DoFindPackage(string id, Version minVersion = null, Version maxVersion = null);

		/// <summary>
		/// Checks a file that is already in the cache without downloading it; what happens on a bad
		/// file depends on the verificator.
		/// </summary>
		public void VerifyPackage(string filename)
		{
			var fullName = Path.Combine(LocalRepositoryCache, filename);
			PackageVerificator.Verify(fullName);
		}

		public async Task DownloadPackageAsync(string filename, long expectedFileSize, CancellationToken cancellationToken)
		{
			var sw = Stopwatch.StartNew();
			// A null filename is logged as an empty string, but Path.Combine below then throws
			// ArgumentNullException.
			PackageDownloaderEventSource.Log.PackageDownloading(filename ?? "");
			// Does nothing if the folder exists; it makes sure the subclass has a folder to write
			// into.
			Directory.CreateDirectory(LocalRepositoryCache);
			var fullName = Path.Combine(LocalRepositoryCache, filename);

			// The whole lambda is retried, so every attempt downloads again and verifies again.
			// The stopwatch is not restarted, so a second attempt after a 1s backoff logs an
			// elapsed time that includes the first attempt and the delay.
			await _retryPolicy.ExecuteAsync( async () =>
			{
				try
				{
					await DoDownloadPackageAsync(fullName, cancellationToken);
					PackageDownloaderEventSource.Log.PackageDownloadingSuccess(filename ?? "", sw);
				}
				catch (Exception e)
				{
					PackageDownloaderEventSource.Log.PackageDownloadingFailed(filename ?? "", e.ToString(), sw);
					throw;
				}
				// Runs after the success event, so a verification failure is not logged as a
				// download failure here. It still goes to the retry policy, which decides whether
				// to try again.
				PackageVerificator.Verify(fullName);
			}, cancellationToken);
		}

		protected abstract Task DoDownloadPackageAsync(string fullName, CancellationToken cancellationToken);

		public abstract void TryPublishInstallationSummary(InstallationSummaryTrackingData installationSummary);

        /// <summary>
        /// Logs the delete before it starts and, on failure, logs the error and rethrows it.
        /// </summary>
        public void CleanupLocalRepositoryCache()
        {
	        try
	        {
		        PackageDownloaderEventSource.Log.DeleteFolder("CleanupLocalRepositoryCache", LocalRepositoryCache);
		        DirectoryHelper.CleanUpDirectory(LocalRepositoryCache);
	        }
	        catch (Exception e)
	        {
		        PackageDownloaderEventSource.Log.DeleteFolderFailed("CleanupLocalRepositoryCache", LocalRepositoryCache, e.ToString());
		        throw;
	        }
        }

		public Stream GetManifestStream(string packageId, Version version)
		{
			// Builds a new repository over the cache on each call, so it reads only what has
			// already been downloaded.
			return PackageRepository.FromLocalPath(LocalRepositoryCache).FindManifestStream(packageId, version);
		}

		protected int GetPackageDownloadRetryCountInstallerSettings()
		{
			// Falls back to 3 retries when no installer settings were given.
			return InstallerSettings?.PackageDownloadRetryCount ?? 3;
		}
	}
}
