/*
 * Writes synchronization log lines into a StringBuilder supplied by the caller, each through
 * AppendLineWithTime. Before writing, it removes the leading "{customerId}/{deviceId}: " that the
 * ILoggingContextExtensions messages carry for this context's own customer and device. Failures
 * are written as error lines and are also stored as system error events. Exceptions are
 * additionally tracked by Application Insights. The class only appends to the builder; reading the
 * text is left to whoever holds it.
 */
namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts
{
    using System;
    using System.Text;
    using System.Text.RegularExpressions;
    using Events.Contracts;
    using Events.Contracts.Services;
    using Infrastructure;

    internal class StringBuilderLoggingContext : ILoggingContext
    {
        private readonly StringBuilder _logBuilder;
        private readonly ISystemEventService _eventService;
        private readonly string _name;
        private readonly string _deviceId;
        private readonly int _customerId;
        private readonly Regex _trimMessageRegex;

        public StringBuilderLoggingContext(
            string name,
            string deviceId,
            int customerId,
            StringBuilder logBuilder,
            ISystemEventService eventService)
        {
            _name = name;
            _deviceId = deviceId;
            _customerId = customerId;

            _logBuilder = logBuilder;
            _eventService = eventService;
            
            // The pattern is anchored at the start and the device id is escaped, so a device id
            // such as "dev.1" matches only literally. With customer 12 the pattern is ^12\/dev\.1:
            // , which turns "12/dev.1: Page 2" into "Page 2". Prefixes for other customers or
            // devices are left in place.
            _trimMessageRegex = new Regex($"^{_customerId}\\/{Regex.Escape(_deviceId)}: ");
        }

        private string TrimMessage(string message)
        {
            // Null is returned as is, because Regex.Replace throws on a null input.
            if (message == null)
            {
                return message;
            }

            return _trimMessageRegex.Replace(message, String.Empty);
        }

        public void LogVerbose(string message)
        {
            _logBuilder.AppendLineWithTime(TrimMessage(message));
        }

        public void LogInfo(string message)
        {
            _logBuilder.AppendLineWithTime(TrimMessage(message));
        }

        public void LogWarning(string message)
        {
            _logBuilder.AppendLineWithTime(TrimMessage(message));
        }

        /// <summary>
        /// Wraps the trimmed text, so "Page failed" becomes "Application failure with message: Page
        /// failed.".
        /// </summary>
        public void LogError(string message)
        {
            _logBuilder.AppendLineWithTime($"Application failure with message: {TrimMessage(message)}.");
        }

        public void LogFailureEvent(Exception ex)
        {
            LogError(ex.ToString());

            // The stored event receives ex.ToString() untrimmed, unlike the builder line.
            _eventService.Insert(CreateSystemEvent(ex.ToString()));
            Application.Insights.ApplicationInsightsTelemetry.TrackException(ex);
        }

        public void LogFailureEvent(string message)
        {
            LogError(message);

            _eventService.Insert(CreateSystemEvent(message));
        }

        private SystemEvent CreateSystemEvent(string message)
        {
            return SystemEvent.CreateSystemErrorEvent(
                EventCategory.Service, "ApplicationServices", "Synchronization-" + _name, _deviceId, message);
        }
    }
}
