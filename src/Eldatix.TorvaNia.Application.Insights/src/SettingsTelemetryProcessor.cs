/*
 * Telemetry processor that drops items according to ApplicationInsightsSettings before they reach
 * the next processor. Nothing passes when no tracking is enabled. Otherwise each item is sorted by
 * its x-selvovel-telemetry_type property, the same tag values this library's handler, middleware
 * and interceptor write. An item is dropped when the setting for its category is off. Dependencies
 * with no tag, such as those from the automatic collector, fall under TrackDependencies.
 */
namespace Eldatix.TorvaNia.Application.Insights;

using Eldatix.TorvaNia.Configuration;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;

public sealed class SettingsTelemetryProcessor : ITelemetryProcessor
{
    private readonly ITelemetryProcessor _next;

    public SettingsTelemetryProcessor(ITelemetryProcessor next)
    {
        _next = next;
    }

    public void Process(ITelemetry item)
    {
        // Returning without calling _next is what drops an item; a null _next drops everything
        // that passes.
        if (!ApplicationInsightsSettings.Instance.IsAnyEnabled) return;

        // Example: a DependencyTelemetry tagged "sql-command" is dropped when TrackSqlCommands is
        // false, whatever TrackDependencies says, because it is tagged.
        if (!ApplicationInsightsSettings.Instance.TrackBackgroundTasks && IsBackgroundTaskTelemetry(item)) return;
        if (!ApplicationInsightsSettings.Instance.TrackSynchronization && IsSynchronizationTelemetry(item)) return;
        if (!ApplicationInsightsSettings.Instance.TrackOutgoingRequests && IsOutgoingRequestTelemetry(item)) return;
        if (!ApplicationInsightsSettings.Instance.TrackIncomingRequests && IsIncomingRequestTelemetry(item)) return;
        if (!ApplicationInsightsSettings.Instance.TrackSqlCommands && IsSqlCommandTelemetry(item)) return;
        if (!ApplicationInsightsSettings.Instance.TrackCosmosDbCommands && IsCosmosDbCommandTelemetry(item)) return;
        if (!ApplicationInsightsSettings.Instance.TrackDependencies && IsGenericDependency(item)) return;

        _next?.Process(item);
    }

    private static bool IsOfSelvovelTelemetryType(ITelemetry item, string expectedType)
    {
        string telemetryType = null;

        // Items that do not implement ISupportProperties have no properties, so they match no
        // category and pass every tagged check.
        var telemetryProperties = (item as ISupportProperties)?.Properties;

        return
            telemetryProperties?.TryGetValue("x-selvovel-telemetry_type", out telemetryType) == true &&
            telemetryType == expectedType;
    }

    private static bool IsBackgroundTaskTelemetry(ITelemetry item)
    {
        return IsOfSelvovelTelemetryType(item, "aps-background-task");
    }

    private static bool IsSynchronizationTelemetry(ITelemetry item)
    {
        return IsOfSelvovelTelemetryType(item, "sfi-synchronization");
    }

    private static bool IsOutgoingRequestTelemetry(ITelemetry item)
    {
        return IsOfSelvovelTelemetryType(item, "http-out");
    }

    private static bool IsIncomingRequestTelemetry(ITelemetry item)
    {
        return IsOfSelvovelTelemetryType(item, "http-in");
    }

    private static bool IsSqlCommandTelemetry(ITelemetry item)
    {
        return IsOfSelvovelTelemetryType(item, "sql-command");
    }

    private static bool IsCosmosDbCommandTelemetry(ITelemetry item)
    {
        return IsOfSelvovelTelemetryType(item, "cosmosdb-command");
    }

    private static bool IsGenericDependency(ITelemetry item)
    {
        // An untagged RequestTelemetry or trace is not generic, so it passes unless IsAnyEnabled
        // is false.
        return item is DependencyTelemetry dependencyTelemetry &&
               !dependencyTelemetry.Properties.ContainsKey("x-selvovel-telemetry_type");
    }
}
