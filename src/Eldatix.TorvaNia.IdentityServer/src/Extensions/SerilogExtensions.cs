/*
 * Builds a Serilog logger that writes through an async wrapper to a themed console sink, whose
 * template tags each line with the module name. Callers may add to the configuration before the
 * logger is created.
 */
using Serilog;
using Serilog.Core;
using Serilog.Sinks.SystemConsole.Themes;
using System;

namespace Eldatix.TorvaNia.IdentityServer.Extensions
{
    // Serilog.Context.LogContext -> See (https://github.com/serilog/serilog/wiki/Enrichment)
    public static class SerilogExtensions
    {
        public static Logger CreateLogger(string module, Action<LoggerConfiguration> customConfiguration = null)
        {
            // Information is the default floor. Microsoft and System are raised to Warning, while
            // Microsoft.Hosting.Lifetime and Microsoft.AspNetCore.Authentication stay at
            // Information as more specific overrides.
            var loggerConfiguration = new LoggerConfiguration()
                .MinimumLevel.Information()
                .MinimumLevel.Override("Microsoft", Serilog.Events.LogEventLevel.Warning)
                .MinimumLevel.Override("Microsoft.Hosting.Lifetime", Serilog.Events.LogEventLevel.Information)
                .MinimumLevel.Override("System", Serilog.Events.LogEventLevel.Warning)
                .MinimumLevel.Override("Microsoft.AspNetCore.Authentication", Serilog.Events.LogEventLevel.Information)
                .Enrich.FromLogContext()
                .WriteTo.Async(configuration =>
                {
                    // Doubled braces are literal braces in the interpolated string, so only module
                    // is filled in now and the rest remain Serilog placeholders. With
                    // blockWhenFull set, a full async buffer makes logging calls wait instead of
                    // dropping events.
                    configuration.Console(outputTemplate: $"[{{Level}}][{{Timestamp:HH:mm:ss}}][{module}][{{SourceContext}}] {{Message:lj}} {{Exception}}{{NewLine}}", theme: AnsiConsoleTheme.Code);
                }, blockWhenFull: true);

            // Runs after the defaults, so it can add sinks or overrides before CreateLogger builds
            // the logger.
            customConfiguration?.Invoke(loggerConfiguration);
            return loggerConfiguration.CreateLogger();
        }
    }
}
