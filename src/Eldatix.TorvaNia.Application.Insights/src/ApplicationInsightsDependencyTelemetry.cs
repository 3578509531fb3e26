/*
 * Exposes an outgoing-request DependencyTelemetry to OnHttpRequestStarted callbacks through the
 * same name-and-properties interface as incoming request telemetry, writing straight through to
 * the wrapped item.
 */
namespace Eldatix.TorvaNia.Application.Insights;

using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;

internal sealed class ApplicationInsightsDependencyTelemetry : IApplicationInsightsRequestTelemetry
{
    private readonly DependencyTelemetry _dependencyTelemetry;

    internal ApplicationInsightsDependencyTelemetry(DependencyTelemetry requestTelemetry)
    {
        _dependencyTelemetry = requestTelemetry;
    }

    public string Name
    {
        get => _dependencyTelemetry.Name;
        set => _dependencyTelemetry.Name = value;
    }

    public void AddProperty(string name, string value)
    {
        // A name the handler already set, such as x-selvovel-http-query, makes Add throw.
        _dependencyTelemetry.Properties.Add(name, value);
    }
}
