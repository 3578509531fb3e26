using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Logging;

namespace Eldatix.TorvaNia.Core.Extensions;

/// <summary>Contains <see cref="ILoggingBuilder" /> extensions.</summary>
public static class LoggingBuilderExtensions
{
    /// <summary>Setups logging.</summary>
    /// <param name="builder">The <see cref="ILoggingBuilder" />.</param>
    /// <returns>The <see cref="ILoggingBuilder" /> for chaining.</returns>
    public static ILoggingBuilder SetupLogging(this ILoggingBuilder builder) =>
        builder.AddConsole()
               .AddTableStorage(Settings.EnvironmentVariablesPrefix, LoggingSettings.Instance.TableLogsConnectionString);
}
