/*
 * Records tracking data for an HTTP request. The overloads take package download, general download
 * or installation summary data; PackageController uses the package download overload.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Eldatix.AP.Store.Common.Tracking;
using Eldatix.AP.Store.Module.Tracking.Models;

namespace Eldatix.AP.Store.Module.Tracking.Services
{
    public interface ITrackingService
    {
        Task Track(HttpRequestMessage request, PackageDownloadTrackingData downloadTrackingData);
        Task Track(HttpRequestMessage request, DownloadTrackingData trackingData);
        Task Track(HttpRequestMessage request, InstallationSummaryTrackingData trackingData);
    }
}
