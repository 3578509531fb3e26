/*
 * Defines the event source that records the package downloader's steps: listing the latest
 * applications, finding manifests and packages, downloading and retrying, publishing the
 * installation summary, deleting folders, download speed, and whether downloads are forced.
 * Callers use the single shared Log instance. Most operations have a start event plus success and
 * failure events. The public [NonEvent] overloads take a Stopwatch and System.Version and turn
 * them into strings, then call private [Event] methods that write only strings. This keeps every
 * event payload in types the EventSource manifest can describe, and the duration is written as
 * text rather than as a number.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.Linq;

namespace Eldatix.CD.Manager.Logging
{
	[EventSource(Name = "Eldatix-CD-PackageDownloader")]
	internal class PackageDownloaderEventSource : EventSource
	{
		/// <summary>
		/// Single shared instance used by every caller; a second EventSource with the same name
		/// would conflict with it when registering.
		/// </summary>
		public static PackageDownloaderEventSource Log = new PackageDownloaderEventSource();

		/// <summary>
		/// Has to stay equal to the Name in the EventSource attribute so that listeners subscribing
		/// by this constant get these events.
		/// </summary>
		public const string EventSourceName = "Eldatix-CD-PackageDownloader";

		/// <summary>
		/// Each ID must match both the Event attribute and the WriteEvent call in its method;
		/// changing one of them without the other breaks the generated manifest.
		/// </summary>
		private const int
			ID_DownloadingPackage = 1,
			ID_PackageDownloadingSuccess = 2,
			ID_PackageDownloadingFailed = 3,
			ID_PublishInstallationSummaryFailed = 4,
			ID_GetLatestApplications = 5,
			ID_GetLatestApplicationsSuccess = 6,
			ID_GetLatestApplicationsFailed = 7,
			ID_FindManifest = 8,
			ID_FindManifestSuccess = 9,
			ID_FindManifestFailed = 10,
			ID_FindPackage = 11,
			ID_FindPackageSuccess = 12,
			ID_FindPackageFailed = 13,
			ID_PublishInstallationSummarySucceded = 14,
			ID_DeleteFolder = 15,
			ID_DeleteFolderFailed = 16,
			ID_AverageDownloadSpeed = 17,
			ID_PackageDownloadingRetry = 18,
			ID_ForcePackageDownload = 19;

		/// <summary>
		/// Reads the elapsed time without stopping the watch, so a watch reused across calls keeps
		/// counting; for example 1500 elapsed milliseconds becomes "1500ms".
		/// </summary>
		private string GetElapsedTimeString(Stopwatch sw)
		{
			return $"{sw.ElapsedMilliseconds}ms";
		}

		[Event(ID_GetLatestApplications, Message = "Getting latest applications", Level = EventLevel.Informational)]
		public void GetLatestApplications()
		{
			WriteEvent(ID_GetLatestApplications);
		}

		/// <summary>
		/// Callers pass the Stopwatch they started before the operation, so the logged time covers
		/// the whole call up to the moment of logging.
		/// </summary>
		[NonEvent]
		public void GetLatestApplicationsSuccess(Stopwatch sw)
		{
			GetLatestApplicationsSuccess(GetElapsedTimeString(sw));
		}

		[Event(ID_GetLatestApplicationsSuccess, Message = "Getting latest applications succeded", Level = EventLevel.Informational)]
		private void GetLatestApplicationsSuccess(string elapsedMs)
		{
			WriteEvent(ID_GetLatestApplicationsSuccess, elapsedMs);
		}

		[NonEvent]
		public void GetLatestApplicationsFailed(string message, Stopwatch sw)
		{
			GetLatestApplicationsFailed(message, GetElapsedTimeString(sw));
		}

		[Event(ID_GetLatestApplicationsFailed, Message = "Getting latest applications failed", Level = EventLevel.Error)]
		private void GetLatestApplicationsFailed(string message, string elapsedMs)
		{
			WriteEvent(ID_GetLatestApplicationsFailed, message, elapsedMs);
		}

		/// <summary>
		/// A null version is turned into a null string by the ?. operator, so callers can log
		/// lookups that have no version.
		/// </summary>
		[NonEvent]
		public void FindManifest(string id, System.Version version)
		{
			FindManifest(id, version?.ToString());
		}

		[Event(ID_FindManifest, Message = "Finding manifest", Level = EventLevel.Informational)]
		private void FindManifest(string id, string versionString)
		{
			WriteEvent(ID_FindManifest, id, versionString);
		}

		[NonEvent]
		public void FindManifestSuccess(string id, System.Version version, Stopwatch sw)
		{
			FindManifestSuccess(id, version?.ToString(), GetElapsedTimeString(sw));
		}

		[Event(ID_FindManifestSuccess, Message = "Finding manifest succeded", Level = EventLevel.Informational)]
		private void FindManifestSuccess(string id, string versionString, string elapsed)
		{
			WriteEvent(ID_FindManifestSuccess, id, versionString, elapsed);
		}

		[NonEvent]
		public void FindManifestFailed(string id, System.Version version, string message, Stopwatch sw)
		{
			FindManifestFailed(id, version?.ToString(), message, GetElapsedTimeString(sw));
		}

		[Event(ID_FindManifestFailed, Message = "Finding manifest failed", Level = EventLevel.Error)]
		private void FindManifestFailed(string id, string versionString, string message, string elapsed)
		{
			WriteEvent(ID_FindManifestFailed, id, versionString, message, elapsed);
		}

		/// <summary>
		/// Both bounds may be null, and each one is converted on its own.
		/// </summary>
		[NonEvent]
		public void FindPackage(string id, System.Version minVersion, System.Version maxVersion)
		{
			FindPackage(id, minVersion?.ToString(), maxVersion?.ToString());
		}

		[Event(ID_FindPackage, Message = "Finding package", Level = EventLevel.Informational)]
		private void FindPackage(string id, string minVersionString, string maxVersionString)
		{
			WriteEvent(ID_FindPackage, id, minVersionString, maxVersionString);
		}

		[NonEvent]
		public void FindPackageSuccess(string id, System.Version minVersion, System.Version maxVersion, Stopwatch sw)
		{
			FindPackageSuccess(id, minVersion?.ToString(), maxVersion?.ToString(), GetElapsedTimeString(sw));
		}

		[Event(ID_FindPackageSuccess, Message = "Finding package succeded", Level = EventLevel.Informational)]
		private void FindPackageSuccess(string id, string minVersionString, string maxVersionString, string elapsedMs)
		{
			WriteEvent(ID_FindPackageSuccess, id, minVersionString, maxVersionString, elapsedMs);
		}

		[NonEvent]
		public void FindPackageFailed(string id, System.Version minVersion, System.Version maxVersion, string message, Stopwatch sw)
		{
			FindPackageFailed(id, minVersion?.ToString(), maxVersion?.ToString(), message, GetElapsedTimeString(sw));
		}

		[Event(ID_FindPackageFailed, Message = "Finding package failed", Level = EventLevel.Error)]
		private void FindPackageFailed(string id, string minVersionString, string maxVersionString, string message, string elapsedMs)
		{
			WriteEvent(ID_FindPackageFailed, id, minVersionString, maxVersionString, message, elapsedMs);
		}

		/// <summary>
		/// Logged at Verbose level, so a listener only sees this event when it enables Verbose for
		/// this source.
		/// </summary>
		[Event(ID_DownloadingPackage, Message = "Downloading package", Level = EventLevel.Verbose)]
		public void PackageDownloading(string package)
		{
			WriteEvent(ID_DownloadingPackage, package);
		}

		[NonEvent]
		public void PackageDownloadingSuccess(string package, Stopwatch sw)
		{
			PackageDownloadingSuccess(package, GetElapsedTimeString(sw));
		}

		[Event(ID_PackageDownloadingSuccess, Message = "Package downloading succeeded", Level = EventLevel.Verbose)]
		private void PackageDownloadingSuccess(string package, string elapsedMs)
		{
			WriteEvent(ID_PackageDownloadingSuccess, package, elapsedMs);
		}



		[NonEvent]
		public void PackageDownloadingFailed(string package, string message, Stopwatch sw)
		{
			PackageDownloadingFailed(package, message, GetElapsedTimeString(sw));
		}

		[Event(ID_PackageDownloadingFailed, Message = "Package downloading failed", Level = EventLevel.Error)]
		private void PackageDownloadingFailed(string package, string message, string elapsedMs)
		{
			WriteEvent(ID_PackageDownloadingFailed, package, message, elapsedMs);
		}

		/// <summary>
		/// The retry number and the failure message are written together with the package name, in
		/// the same order as the method parameters.
		/// </summary>
		[Event(ID_PackageDownloadingRetry, Message = "Package downloading failed - retrying", Level = EventLevel.Warning)]
		public void PackageDownloadingRetry(string package, int retry, string message)
		{
			WriteEvent(ID_PackageDownloadingRetry, package, retry, message);
		}

		[Event(ID_PublishInstallationSummarySucceded, Message = "Publish installation summary succeded", Level = EventLevel.Verbose)]
		public void PublishInstallationSummarySuccess()
		{
			WriteEvent(ID_PublishInstallationSummarySucceded);
		}

		/// <summary>
		/// Takes the exception as text, which the caller has already formatted.
		/// </summary>
		[Event(ID_PublishInstallationSummaryFailed, Message = "Publish installation summary failed", Level = EventLevel.Error)]
		public void PublishInstallationSummaryFailed(string exception)
		{
			WriteEvent(ID_PublishInstallationSummaryFailed, exception);
		}

		/// <summary>
		/// Has no Message template, so consumers see only the action and path payload; the action
		/// names the operation that asked for the delete.
		/// </summary>
		[Event(ID_DeleteFolder, Level = EventLevel.Verbose)]
		public void DeleteFolder(string action, string path)
		{
			WriteEvent(ID_DeleteFolder, action, path);
		}

		[Event(ID_DeleteFolderFailed, Level = EventLevel.Error)]
		public void DeleteFolderFailed(string action, string path, string message)
		{
			WriteEvent(ID_DeleteFolderFailed, action, path, message);
		}

		/// <summary>
		/// The ID constant is named after download speed, while the event and method are named
		/// "downloaded"; the payload is the package name plus a KB/s value.
		/// </summary>
		[Event(ID_AverageDownloadSpeed, Message = "Package downloaded", Level = EventLevel.Informational)]
		public void PackageDownloaded(string package, double averageDownloadSpeedInKBps)
		{
			WriteEvent(ID_AverageDownloadSpeed, package, averageDownloadSpeedInKBps);
		}

		/// <summary>
		/// Records whether packages are always downloaded from the installation source, even when
		/// they are already cached.
		/// </summary>
		[Event(ID_ForcePackageDownload, Message = "Package download from configured installation source.", Level = EventLevel.Informational)]
		public void PackageDownloadFromInstallationSource(bool forced)
		{
			WriteEvent(ID_ForcePackageDownload, forced);
		}
	}
}
