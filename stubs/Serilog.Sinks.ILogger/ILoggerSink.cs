// Stand-in for the Serilog.Sinks.ILogger package (not the real package).
using System;
using Microsoft.Extensions.Logging;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Serilog.Sinks.ILogger
{
    /// <summary>
    /// Writes each Serilog event to a Microsoft.Extensions.Logging logger, at the matching level,
    /// with the rendered message and the exception.
    /// </summary>
    public sealed class ILoggerSink : ILogEventSink
    {
        private readonly Microsoft.Extensions.Logging.ILogger _logger;

        public ILoggerSink(Microsoft.Extensions.Logging.ILogger logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public void Emit(LogEvent logEvent)
        {
            var level = logEvent.Level switch
            {
                LogEventLevel.Verbose => LogLevel.Trace,
                LogEventLevel.Debug => LogLevel.Debug,
                LogEventLevel.Information => LogLevel.Information,
                LogEventLevel.Warning => LogLevel.Warning,
                LogEventLevel.Error => LogLevel.Error,
                _ => LogLevel.Critical
            };

            _logger.Log(level, default(EventId), logEvent.RenderMessage(), logEvent.Exception, (message, exception) => message);
        }
    }

    public static class ILoggerSinkExtensions
    {
        /// <summary>
        /// Adds a sink that writes to the given logger.
        /// </summary>
        public static LoggerConfiguration ILogger(this LoggerSinkConfiguration sinkConfiguration, Microsoft.Extensions.Logging.ILogger logger)
        {
            return sinkConfiguration.Sink(new ILoggerSink(logger));
        }
    }
}
