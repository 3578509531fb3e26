/*
 * Hands out ApplicationInsightsOperation instances that all share the pooled client; the Lazy
 * defers the pool lookup until the first StartOperation call rather than doing it at construction.
 */
namespace Eldatix.TorvaNia.Application.Insights.Operations;

using System.Collections.Generic;
using System.Collections.Concurrent;
using System;
using Application;

public sealed class ApplicationInsightsOperationTelemetryClient : IApplicationInsightsOperationTelemetryClient
{
    private readonly Lazy<Microsoft.ApplicationInsights.TelemetryClient> _telemetryClientLazy;
    private Microsoft.ApplicationInsights.TelemetryClient TelemetryClient => _telemetryClientLazy.Value;

    public ApplicationInsightsOperationTelemetryClient()
    {
        _telemetryClientLazy = new Lazy<Microsoft.ApplicationInsights.TelemetryClient>(() => TelemetryClientPool.GetOrAdd());
    }

    public IApplicationInsightsOperation StartOperation(string name, string type = null, IDictionary<string, string> parameters = null)
    {
        // Each call starts a new, independent operation, which the caller must dispose to stop.
        return new ApplicationInsightsOperation(TelemetryClient, name, type, parameters);
    }
}
