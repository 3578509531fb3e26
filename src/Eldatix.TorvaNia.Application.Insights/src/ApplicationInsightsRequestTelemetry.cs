/*
 * Wraps incoming-request RequestTelemetry so that OnOwinRequestStarted callbacks can rename it or
 * add properties before the middleware starts the operation; changes go straight to the wrapped
 * item.
 */
namespace Eldatix.TorvaNia.Application.Insights;

using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;

internal sealed class ApplicationInsightsRequestTelemetry : IApplicationInsightsRequestTelemetry
{
    private readonly RequestTelemetry _requestTelemetry;

    internal ApplicationInsightsRequestTelemetry(RequestTelemetry requestTelemetry)
    {
        _requestTelemetry = requestTelemetry;
    }

    public string Name
    {
        get => _requestTelemetry.Name;
        set => _requestTelemetry.Name = value;
    }

    public void AddProperty(string name, string value)
    {
        _requestTelemetry.Properties.Add(name, value);
    }
}
