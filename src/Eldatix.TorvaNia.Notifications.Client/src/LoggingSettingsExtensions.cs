using System;
using Microsoft.AspNet.SignalR.Client;
using Eldatix.TorvaNia.Configuration;

namespace Eldatix.TorvaNia.Notifications.Client
{
    /// <summary>
    /// Logging settings extensions.
    /// </summary>
    public static class LoggingSettingsExtensions
    {
        /// <summary>
        /// Gets the SignalR hub client trace level from a <see cref="LoggingSettings"/> object.
        /// </summary>
        /// <param name="settings"><see cref="LoggingSettings"/> instance.</param>
        /// <returns>Specified SignalR hub client trace level in the <paramref name="settings"/>. When the configuration value is not able to be determined,
        /// <see cref="TraceLevels.None"/> is returned. When the configuration value is empty, <see cref="TraceLevels.None"/> is returned.
        /// </returns>
        /// <exception cref="ArgumentNullException">settings is null.</exception>
        public static TraceLevels GetSignalRHubClientTraceLevel(this LoggingSettings settings)
        {
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));

            var traceLevel = settings.SignalRHubClientTraceLevel;
            if (!string.IsNullOrEmpty(traceLevel))
            {
                // Parse the level string.
                TraceLevels tl;
                // Enum.TryParse is case-sensitive and also accepts numeric strings, for example
                // "All" or "Messages".
                if (Enum.TryParse(traceLevel, out tl))
                {
                    return tl;
                }

                // Parse the boolean string.
                bool bl;
                // Fallback: "true" in any case gives All. Anything else, including text that
                // parses as neither, gives None, because bl stays false.
                bool.TryParse(traceLevel, out bl);

                return bl ? TraceLevels.All : TraceLevels.None;
            }

            return TraceLevels.None;
        }
    }
}
