/*
 * Turns the JSON tracking configuration into one ITrackingService. Each list entry with a
 * recognised type becomes a back-end, and all of them are wrapped in an AggregateTrackingService
 * that sends every Track call to each back-end.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Eldatix.AP.Store.Module.Tracking.Models;

namespace Eldatix.AP.Store.Module.Tracking.Services
{
    internal class TrackingServiceFactory
    {
        /// <summary>
        /// Get default service instance
        /// </summary>
        public static TrackingServiceFactory Default { get; } = new TrackingServiceFactory();

        /// <summary>
        /// Create a tracking service instance
        /// </summary>
        /// <param name="trackingServices"></param>
        /// <returns></returns>
        public ITrackingService CreateTrackingService(string trackingServices)
        {
            var trackingServiceInstances = new List<ITrackingService>();

            // A null or empty setting gives an aggregate with no services, so Track calls complete
            // without recording anything.
            if (!string.IsNullOrEmpty(trackingServices))
            {
                // Example: [{"type":"EventSource"},{"type":"TableStorage","connectionString":"…"}]
                // yields two services. Malformed JSON throws here.
                var tsServices = JsonConvert.DeserializeObject<List<TrackingConfiguration>>(trackingServices);

                foreach (var configuration in tsServices)
                {
                    ITrackingService trackingServiceInstance = CreateTrackingService(configuration);

                    if (trackingServiceInstance != null)
                    {
                        trackingServiceInstances.Add(trackingServiceInstance);
                    }
                }
            }

            return new AggregateTrackingService(trackingServiceInstances);
        }

        private ITrackingService CreateTrackingService(TrackingConfiguration configuration)
        {
            // Matching is case-sensitive. An unknown or null type returns null, and the caller
            // skips that entry.
            switch (configuration.Type)
            {
                case "EventSource":
                    return new LogTrackingService();
                    
                case "GoogleAnalytics":
                    return new GoogleAnalyticsTrackingService(configuration.ConnectionString);

                case "TableStorage":
                    return new TableStorageTrackingService(configuration.ConnectionString);
            }

            return null;
        }
    }
}
