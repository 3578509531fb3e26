/*
 * A log entry sent by the browser client. ToString formats it for the server log and adds the
 * stack trace only for Error entries.
 */
using System;
using System.Diagnostics.Tracing;

namespace Eldatix.TorvaNia.IdentityServer.Controllers.Logs;

public sealed class ClientLogModel
{
    public string StackTrace { get; set; }

    /// <summary>
    /// Localized
    /// </summary>
    public string Message { get; set; }

    /// <summary>
    /// UTC
    /// </summary>
    public DateTimeOffset Date { get; set; }

    public EventLevel Level { get; set; }

    public override string ToString()
    {
        // Only Error itself takes this path. Critical and the other levels use the bracketed form
        // and drop the stack trace.
        if (Level == EventLevel.Error)
        {
            return $"{Date.ToLocalTime()}: {Message}{(string.IsNullOrEmpty(StackTrace) ? string.Empty : Environment.NewLine + StackTrace)}";
        }

        return $"{Date.ToLocalTime()}: [{Level}] {Message}";
    }
}
