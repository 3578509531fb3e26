/*
 * One JSON tracking list entry: the service type and the connection string handed to that service.
 */
using Newtonsoft.Json;

namespace Eldatix.AP.Store.Module.Tracking.Models
{
    /// <summary>
    /// Tracking service configuration
    /// </summary>
    internal class TrackingConfiguration
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("connectionString")]
        public string ConnectionString { get; set; }
    }
}
