/*
 * Extends the blob controller so that a successful download, a miss and a not-modified response
 * each record a download through the tracking service, with the subclass deciding what gets
 * recorded. Each hook runs the private wrapper on the thread pool and blocks until it ends, so the
 * response waits for tracking. The wrapper catches every exception and logs it, so a tracking
 * failure never fails the request.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Eldatix.AP.RESTServer.Infrastructure.CDStorage.Controllers;
using Eldatix.AP.Store.Module.Logging;
using Eldatix.AP.Store.Module.Tracking.Services;

namespace Eldatix.AP.Store.Module.Controllers
{
    public abstract class BlobTrackingController : BlobController
    {
        /// <summary>
        /// Rejects a null service up front so the three hooks can use TrackingService without
        /// checks.
        /// </summary>
        protected BlobTrackingController(ITrackingService trackingService)
        {
            if (trackingService == null)
            {
                throw new ArgumentNullException(nameof(trackingService));
            }

            TrackingService = trackingService;
        }
        
        protected ITrackingService TrackingService { get; }

        /// <summary>
        /// Subclasses need not catch errors, because the private overload logs anything this
        /// throws.
        /// </summary>
        protected abstract Task TrackDownloadAsync(string fileName);

        protected override void OnNotFound(string fileName, HttpRequestMessage request)
        {
            // Wait cannot throw a tracking error here, because the wrapper swallows all of them
            // after logging.
            Task.Run(() => TrackDownloadAsync(fileName, request)).Wait();
        }

        protected override void OnSuccess(string fileName, HttpRequestMessage request)
        {
            Task.Run(() => TrackDownloadAsync(fileName, request)).Wait();
        }

        protected override void OnNotModified(string fileName, HttpRequestMessage request)
        {
            Task.Run(() => TrackDownloadAsync(fileName, request)).Wait();
        }

        /// <summary>
        /// AggregateException is caught first and flattened so nested failures appear as one list
        /// in the log entry.
        /// </summary>
        private async Task TrackDownloadAsync(string fileName, HttpRequestMessage request)
        {
            try
            {
                await TrackDownloadAsync(fileName);
            }
            catch (AggregateException e)
            {
                APStoreModuleEventSource.Log.ErrorTrackingDownload(fileName, e.Flatten().ToString());
            }
            catch (Exception e)
            {
                APStoreModuleEventSource.Log.ErrorTrackingDownload(fileName, e.ToString());
            }
        }
    }
}
