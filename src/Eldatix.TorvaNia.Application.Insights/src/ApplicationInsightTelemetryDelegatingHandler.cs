/*
 * Records each outgoing HttpClient call as an Application Insights dependency operation when
 * outgoing tracking is enabled, and otherwise just forwards the request. The telemetry is named
 * and tagged, handed to the optional OnHttpRequestStarted callback, parented to the current
 * Activity span and then started. A Request-Id header carrying the operation id and the new
 * telemetry id is added, so that CreateRequestTelemetry on the receiving side can rebuild the same
 * operation. The operation is stopped in finally, with success taken from the response status.
 */
namespace Eldatix.TorvaNia.Application.Insights;

using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Application.Insights.Configuration;
using Security.Proxy;

public sealed class ApplicationInsightTelemetryDelegatingHandler : DelegatingHandler
{
    private readonly TelemetryClient _telemetryClient;
    private readonly ApplicationInsightsTelemetryEvents _events;

    public ApplicationInsightTelemetryDelegatingHandler(
        HttpMessageHandler innerHandler, ApplicationInsightsTelemetryEvents events = null)
        : base(innerHandler)
    {
        // All instances share the pooled client rather than owning one.
        _telemetryClient = TelemetryClientPool.GetOrAdd();
        _events = events;
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        if (!ApplicationInsightsSettings.Instance.TrackOutgoingRequests)
        {
            return await base.SendAsync(request, cancellationToken);
        }

        var dependencyTelemetry =
            new DependencyTelemetry
            {
                Name =
                    $"[OUT] {request.Method} {request.RequestUri.GetLeftPart(UriPartial.Path).Replace(request.RequestUri.GetLeftPart(UriPartial.Authority), string.Empty)}",
                Type = "HTTP (client)"
            };

        // The telemetry_type tag lets SettingsTelemetryProcessor drop this item when
        // TrackOutgoingRequests is off.
        dependencyTelemetry.Properties.Add("x-selvovel-telemetry_type", "http-out");
        dependencyTelemetry.Properties.Add("x-selvovel-http-authority", request.RequestUri.GetLeftPart(UriPartial.Authority));
        dependencyTelemetry.Properties.Add("x-selvovel-http-query", request.RequestUri.Query);

        // The callback runs before StartOperation, so a rename or an added property is part of the
        // started operation.
        _events?.OnHttpRequestStarted?.Invoke(new ApplicationInsightsDependencyTelemetry(dependencyTelemetry), request);

        if (Activity.Current != null)
        {
            dependencyTelemetry.Context.Operation.ParentId = Activity.Current.SpanId.ToString();
        }

        var operation = _telemetryClient.StartOperation(dependencyTelemetry);

        if (!request.Headers.Contains(ApplicationInsightsTelemetry.RequestIdHeaderName))
        {
            request.Headers.Add(
                ApplicationInsightsTelemetry.RequestIdHeaderName,
                $"{dependencyTelemetry.Context.Operation.Id}.{operation.Telemetry.Id}");
        }

        HttpResponseMessage responseMessage = null;

        try
        {
            responseMessage = await base.SendAsync(request, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            return responseMessage;
        }
        catch (Exception exception)
        {
            dependencyTelemetry.Success = false;

            // Requests carrying the silent property still mark the telemetry as failed and
            // rethrow; only the exception record is skipped.
            if (!(request?.Properties.ContainsKey(HttpClientProxyFactory.SilentPropertyName) == true))
            {
                _telemetryClient.TrackException(exception);
            }

            throw;
        }
        finally
        {
            if (responseMessage != null)
            {
                dependencyTelemetry.ResultCode = responseMessage.StatusCode.ToString();
                dependencyTelemetry.Success = responseMessage.StatusCode >= System.Net.HttpStatusCode.OK &&
                                              responseMessage.StatusCode <= (System.Net.HttpStatusCode)299;
            }
            else
            {
                dependencyTelemetry.Success = false;
            }

            _telemetryClient.StopOperation(operation);
        }
    }
}
