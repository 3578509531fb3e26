/*
 * Creates the SDK's automatic dependency collector, initializes it against the active telemetry
 * configuration and returns the module to the caller.
 */
namespace Eldatix.TorvaNia.Application.Insights;

using Microsoft.ApplicationInsights.DependencyCollector;
using Microsoft.ApplicationInsights.Extensibility;

public static class ApplicationInsightsDependencyTracking
{
    public static ITelemetryModule Initialize()
    {
        var dependencyTrackingTelemetryModule = new DependencyTrackingTelemetryModule();

        dependencyTrackingTelemetryModule.Initialize(TelemetryConfiguration.Active);

        return dependencyTrackingTelemetryModule;
    }
}
