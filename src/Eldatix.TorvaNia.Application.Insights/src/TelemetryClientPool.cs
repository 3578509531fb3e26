/*
 * Keeps one TelemetryClient under the fixed key "active", created on first request and shared by
 * every caller in this library through GetOrAdd.
 */
namespace Eldatix.TorvaNia.Application.Insights;

using System.Collections.Concurrent;
using Microsoft.ApplicationInsights;

internal static class TelemetryClientPool
{
    private static readonly ConcurrentDictionary<string, TelemetryClient> _telemetryClients =
        new ConcurrentDictionary<string, TelemetryClient>();

    internal static TelemetryClient GetOrAdd()
    {
        return _telemetryClients.GetOrAdd("active", key => new TelemetryClient());
    }
}
