/*
 * Sends synchronization log text to a StockEventSource and, for failures, also records a system
 * error event. Verbose, info and warning messages pass through unchanged. A failure goes to the
 * event source together with the customer id, and is stored through ISystemEventService as a
 * Service-category error. Only exception failures are also tracked by Application Insights
 * telemetry.
 */
namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts
{
    using System;
    using Eldatix.TorvaNia.Application.Insights;
    using Eldatix.TorvaNia.Events.Contracts;
    using Eldatix.TorvaNia.Events.Contracts.Services;
    using Eldatix.TorvaNia.Stock.Crosscutting;

    class LoggingContext : ILoggingContext
    {
        private readonly ISystemEventService _eventService;
        private readonly string _name;
        private readonly string _deviceId;
        private readonly int _customerId;

        /// <summary>
        /// Public getter with a private setter, assigned once in the constructor.
        /// </summary>
        public StockEventSource Log { get; private set; }

        public LoggingContext(string name, string deviceId, int customerId, StockEventSource stockEventSource, ISystemEventService eventService)
        {
            _name = name;
            _deviceId = deviceId;
            _customerId = customerId;
            Log = stockEventSource;

            _eventService = eventService;
        }

        public void LogVerbose(string message)
        {
            Log.Verbose(message);
        }

        public void LogInfo(string message)
        {
            Log.Info(message);
        }

        public void LogWarning(string message)
        {
            Log.Warning(message);
        }

        public void LogFailureEvent(Exception ex)
        {
            Log.Failure(_customerId, ex);

            _eventService.Insert(CreateSystemEvent(ex.ToString()));
            ApplicationInsightsTelemetry.TrackException(ex);
        }

        /// <summary>
        /// Unlike the exception overload, a string failure is not sent to telemetry and goes
        /// through FailureWithCustomer.
        /// </summary>
        public void LogFailureEvent(string message)
        {
            Log.FailureWithCustomer(_customerId, message);

            _eventService.Insert(CreateSystemEvent(message));
        }

        /// <summary>
        /// The event source is "Synchronization-" plus the name, so a name of
        /// "UpdateEntitiesWorkflow" gives "Synchronization-UpdateEntitiesWorkflow". The device id
        /// is passed alongside it.
        /// </summary>
        private SystemEvent CreateSystemEvent(string message)
        {
            return SystemEvent.CreateSystemErrorEvent(EventCategory.Service, "ApplicationServices", "Synchronization-" + _name, _deviceId, message);
        }
    }
}
