using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Eldatix.AP.Store.Common.Tracking;
using Eldatix.AP.Store.Module.Tracking.Models;

namespace Eldatix.AP.Store.Module.Tracking.Services
{
    /// <summary>
    /// Aggregates multiple tracking services
    /// </summary>
    internal class AggregateTrackingService : ITrackingService
    {
        /// <summary>
        /// With an empty list, every Track call finishes at once and records nothing.
        /// </summary>
        private readonly List<ITrackingService> _trackingServices;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="trackingServices"></param>
        public AggregateTrackingService(List<ITrackingService> trackingServices)
        {
            // The caller's list is stored as given; a null list makes every Track call throw.
            _trackingServices = trackingServices;
        }

        /// <summary>
        /// Track pkg download
        /// </summary>
        /// <param name="request"></param>
        /// <param name="downloadTrackingData"></param>
        /// <returns></returns>
        public async Task Track(HttpRequestMessage request, PackageDownloadTrackingData downloadTrackingData)
        {
            // All services start together. If one fails, the awaited task rethrows that exception,
            // but only after every service has finished; the others are not cancelled.
            await Task.WhenAll(_trackingServices.Select(x => x.Track(request, downloadTrackingData)));
        }

        /// <summary>
        /// Track application download
        /// </summary>
        /// <param name="request"></param>
        /// <param name="trackingData"></param>
        /// <returns></returns>
        public async Task Track(HttpRequestMessage request, DownloadTrackingData trackingData)
        {
            // Same fan-out as the package download overload.
            await Task.WhenAll(_trackingServices.Select(x => x.Track(request, trackingData)));
        }

        /// <summary>
        /// Track installation summary
        /// </summary>
        /// <param name="request"></param>
        /// <param name="trackingData"></param>
        /// <returns></returns>
        public async Task Track(HttpRequestMessage request, InstallationSummaryTrackingData trackingData)
        {
            // Same fan-out as the package download overload.
            await Task.WhenAll(_trackingServices.Select(x => x.Track(request, trackingData)));
        }
    }
}
