namespace Eldatix.AP.Store.Module.Tracking.Models
{
    /// <summary>
    /// Download tracking data
    /// </summary>
    public class DownloadTrackingData
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="filename"></param>
        public DownloadTrackingData(string filename)
        {
            // Filename is fixed at construction and used as given in event names, log entries and
            // table rows.
            Filename = filename;
        }

        /// <summary>
        /// Filename
        /// </summary>
        public string Filename { get; }
    }
}
