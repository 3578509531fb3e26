/*
 * Writes tracking records to the module's EventSource log. Each overload collects request data
 * through GetRequestData and makes one log call. An installation summary is flattened into one
 * string, so a single event covers all its applications. No method awaits anything, so each runs
 * synchronously and returns a completed task.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Eldatix.AP.Store.Common.Tracking;
using Eldatix.AP.Store.Module.Logging;
using Eldatix.AP.Store.Module.Tracking.Models;
using Eldatix.AP.RESTServer.Infrastructure.Extensions;

namespace Eldatix.AP.Store.Module.Tracking.Services
{
    /// <summary>
    /// Tracking service that logs to EventSource
    /// </summary>
    internal class LogTrackingService : BaseTrackingService
    {
        /// <summary>
        /// Track a downloadet package
        /// </summary>
        /// <param name="request"></param>
        /// <param name="downloadTrackingData"></param>
        /// <returns></returns>
        public override async Task Track(HttpRequestMessage request, PackageDownloadTrackingData downloadTrackingData)
        {
            var requestData = GetRequestData(request);
            // Arguments follow the event's parameter order: filename, package id, version,
            // session, IP, user.
            APStoreModuleEventSource.Log.TrackPackageDownload(downloadTrackingData.Filename, downloadTrackingData.PackageId, downloadTrackingData.PackageVersion, requestData.SessionId, requestData?.IpAddress, requestData?.User);
        }

        /// <summary>
        /// Track an installer downloadet
        /// </summary>
        /// <param name="request"></param>
        /// <param name="trackingData"></param>
        /// <returns></returns>
        public override async Task Track(HttpRequestMessage request, DownloadTrackingData trackingData)
        {
            var requestData = GetRequestData(request);
            // The installer download event logs only the filename with the request data, with no
            // package fields.
            APStoreModuleEventSource.Log.TrackDownload(trackingData.Filename, requestData.SessionId, requestData?.IpAddress, requestData?.User);
        }

        /// <summary>
        /// Track an installation with installer downloadet
        /// </summary>
        /// <param name="request"></param>
        /// <param name="trackingData"></param>
        /// <returns></returns>
        public override async Task Track(HttpRequestMessage request, InstallationSummaryTrackingData trackingData)
        {
            var requestData = GetRequestData(request);
            string applicationsString = AppStatesToString(trackingData.Applications);
            // The summary event receives the overall result and the joined application list as
            // separate arguments.
            APStoreModuleEventSource.Log.TrackSummary(requestData.SessionId, requestData?.IpAddress, requestData?.User, trackingData.Result, applicationsString);
        }

        private string AppStatesToString(List<ApplicationAction> applicationStates)
        {
            // Example: two apps give "a (install,->1.0), b (upgrade,1.0->2.0)", and a null version
            // appears as empty text. An empty list yields an empty string.
            return string.Join(", ", applicationStates.Select(x => $"{x.ApplicationId} ({x.Action},{x.CurrentVersion}->{x.NewVersion})"));
        }
    }
}
