namespace Eldatix.AP.Store.Common.Tracking
{
    /// <summary>
    /// Versions are plain strings; nothing here parses or compares them.
    /// </summary>
    public class ApplicationAction
    {
        public string ApplicationId { get; set; }

        public string Action { get; set; }

        public string CurrentVersion { get; set; }

        public string NewVersion { get; set; }
    }
}
