namespace Eldatix.TorvaNia.Application.Insights.Operations;

/// <summary>
/// Custom properties that an operation carries (see ApplicationInsightsOperationTelemetryClient.StartOperation).
/// </summary>
public enum AIOperationExtension
{
    TelemetryType,
    CustomerId,
    DeviceId
}
