namespace Eldatix.TorvaNia.Application.Insights.Configuration;

using System;
using System.Net.Http;
using Microsoft.Owin;

/// <summary>
/// Callbacks run just before a record starts, so they can rename it or add properties.
/// </summary>
public sealed class ApplicationInsightsTelemetryEvents
{
    /// <summary>
    /// Incoming OWIN request.
    /// </summary>
    public Action<IApplicationInsightsRequestTelemetry, IOwinContext> OnOwinRequestStarted { get; set; }

    /// <summary>
    /// Outgoing HTTP request.
    /// </summary>
    public Action<IApplicationInsightsRequestTelemetry, HttpRequestMessage> OnHttpRequestStarted { get; set; }

    /// <summary>
    /// Cosmos DB request.
    /// </summary>
    public Action<IApplicationInsightsRequestTelemetry, Microsoft.Azure.Cosmos.RequestMessage> OnCosmosRequestStarted { get; set; }
}
