namespace Eldatix.AP.Store.Module.Tracking.Models
{
    /// <summary>
    /// Entity Description
    /// </summary>
    public class PackageDownloadTrackingData : DownloadTrackingData
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="filename"></param>
        public PackageDownloadTrackingData(string filename) : base(filename)
        {
        }
        
        /// <summary>
        /// ID of the downloaded package
        /// </summary>
        public string PackageId { get; set; }

        /// <summary>
        /// Version of the downloaded package
        /// </summary>
        public string PackageVersion { get; set; }
    }
}
