using Microsoft.WindowsAzure.Storage.Table;

namespace TorvaNia.Infrastructure.Logging
{
    /// <summary>
    /// The table storage log event item
    /// </summary>
    public class LogsTableEntity : TableEntity
    {
        /// <summary>
        /// Event source, i.e. event log's source
        /// </summary>
        public string EventSource { get; set; }

        /// <summary>
        /// Instance name, i.e. machine name (slot@instance)
        /// </summary>
        public string Instance { get; set; }

        /// <summary>
        /// Logging message
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Severity
        /// </summary>
        public string Severity { get; set; }
    }
}
