using Eldatix.AP.Store.Module.Tracking.Models;
using Microsoft.WindowsAzure.Storage.Table;

namespace Eldatix.AP.Store.Module.Tracking.Services
{
    /// <summary>
    /// Download entity
    /// </summary>
    public class DownloadTrackingEntity : TrackingEntityBase
    {
        /// <summary>
        /// Default constructor needed by wind API
        /// </summary>
        public DownloadTrackingEntity()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public DownloadTrackingEntity(RequestData requestData, DownloadTrackingData trackingData) : base(requestData)
        {
            // Only the filename is stored beyond the shared columns from TrackingEntityBase.
            Filename = trackingData.Filename;
        }

        /// <summary>
        /// Name of the installer downloaded
        /// </summary>
        public string Filename { get; set; }
    }
}
