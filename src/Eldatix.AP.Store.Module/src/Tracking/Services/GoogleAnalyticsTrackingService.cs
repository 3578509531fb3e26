/*
 * Reports store downloads and installation summaries as Google Analytics events through
 * GoogleAnalyticsApi. A new tracker is created for each call from the configured account and the
 * request's session id. A package download or installer download sends one event. An installation
 * summary sends one event per application, awaited one after another. Each event carries a
 * category constant, an action built from a format template, and a label with the filename or
 * application details plus the client IP and user.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Eldatix.AP.Store.Module.Tracking.Models;
using Eldatix.AP.Web.Tracking.GoogleAnalytics;
using Eldatix.AP.Store.Common.Tracking;
using Eldatix.AP.RESTServer.Infrastructure.Extensions;

namespace Eldatix.AP.Store.Module.Tracking.Services
{
    /// <summary>
    /// Track downloads using Google Analytics
    /// </summary>
    internal class GoogleAnalyticsTrackingService : BaseTrackingService
    {
        /// <summary>
        /// Comes from the ConnectionString field of the "GoogleAnalytics" tracking entry.
        /// </summary>
        private readonly string _account;

        /// <summary>
        /// Constructor
        /// </summary>
        public GoogleAnalyticsTrackingService(string account)
        {
            _account = account;
        }

        private const string PackageCategory = "APS-Package";

        private const string InstallerCategory = "APS-Installer";

        private const string SummaryCategory = "APS-InstallationSummary";

        /// <summary>
        /// Example: filename "setup.exe" gives the action "setup.exe-Downloaded".
        /// </summary>
        private const string DownloadedEvent = "{0}-Downloaded";

         /// <summary>
         /// Filled with application id, current version, action and overall result. Example:
         /// "app1", "1.0", "upgrade", "ok" gives "app1.1.0-upgrade-ok".
         /// </summary>
         private const string InstallerSummaryEvent = "{0}.{1}-{2}-{3}";

        /// <summary>
        /// Track pkg downloads
        /// </summary>
        /// <param name="request"></param>
        /// <param name="downloadTrackingData"></param>
        /// <returns></returns>
        public override async Task Track(HttpRequestMessage request, PackageDownloadTrackingData downloadTrackingData)
        {
            var requestData = GetRequestData(request);
            
            // Track download
            await GetTracker(requestData)
                .TrackEvent(
                    PackageCategory,
                    string.Format(DownloadedEvent, downloadTrackingData.Filename), 
                    $"{downloadTrackingData.Filename}, IP: {requestData?.IpAddress}, User: {requestData?.User}, Package: {downloadTrackingData.PackageId}-{downloadTrackingData.PackageVersion}");
        }

        /// <summary>
        /// Track installer downloads
        /// </summary>
        /// <param name="request"></param>
        /// <param name="trackingData"></param>
        /// <returns></returns>
        public override async Task Track(HttpRequestMessage request, DownloadTrackingData trackingData)
        {
            var requestData = GetRequestData(request);

            // Track download
            await GetTracker(requestData)
                .TrackEvent(
                    InstallerCategory, 
                    string.Format(DownloadedEvent, trackingData.Filename), 
                    $"{trackingData.Filename}, IP: {requestData?.IpAddress}, User: {requestData?.User}");
        }

        /// <summary>
        /// Track installer download summary
        /// </summary>
        /// <param name="request"></param>
        /// <param name="trackingData"></param>
        /// <returns></returns>
        public override async Task Track(HttpRequestMessage request, InstallationSummaryTrackingData trackingData)
        {
            var requestData = GetRequestData(request);
            var tracker = GetTracker(requestData);

            // Events go out in sequence, so a failing event stops the ones after it and its
            // exception propagates. An empty list sends nothing.
            foreach (var applicationState in trackingData.Applications)
            {
                await tracker
                    .TrackEvent(
                        SummaryCategory, 
                        string.Format(InstallerSummaryEvent, applicationState.ApplicationId, applicationState.CurrentVersion, applicationState.Action, trackingData.Result), 
                        $"{applicationState.ApplicationId}, {applicationState.Action},{applicationState.CurrentVersion}->{applicationState.NewVersion}, IP: {requestData?.IpAddress}, User: {requestData?.User}");
            }
        }
        
        /// <summary>
        /// The session id passed to the tracker is null when the request carried no "aps_sid"
        /// header.
        /// </summary>
        private GoogleAnalyticsApi GetTracker(RequestData requestData) =>
            new GoogleAnalyticsApi(_account, requestData.SessionId);
    }
}
