using Microsoft.WindowsAzure.Storage.Table;
using Eldatix.AP.Store.Module.Tracking.Models;

namespace Eldatix.AP.Store.Module.Tracking.Services
{
    /// <summary>
    /// Download entity
    /// </summary>
    public class PackageDownloadTrackingEntity : TrackingEntityBase
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public PackageDownloadTrackingEntity()
        {            
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PackageDownloadTrackingEntity(RequestData requestData, PackageDownloadTrackingData downloadTrackingData) : base(requestData)
        {
            // PackageId and PackageVersion are set only through setters on the tracking data and
            // may be null here.
            Filename = downloadTrackingData.Filename;
            PackageId = downloadTrackingData.PackageId;
            PackageVersion = downloadTrackingData.PackageVersion;
        }

        /// <summary>
        /// Name of the installer downloaded
        /// </summary>
        public string Filename { get; set; }

        /// <summary>
        /// ID of the package downloaded
        /// </summary>
        public string PackageId { get; set; }
        
        /// <summary>
        /// Version of the package downloaded
        /// </summary>
        public string PackageVersion { get; set; }
    }
}
