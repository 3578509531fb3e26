/*
 * OWIN middleware that wraps each later pipeline stage in an Application Insights request
 * operation when incoming tracking is enabled. The telemetry comes from CreateRequestTelemetry,
 * which may join the operation of a caller that sent Request-Id. It is shown to
 * OnOwinRequestStarted and then started. The finally block sets the response code and success and
 * stops the operation, even when the pipeline throws.
 */
namespace Eldatix.TorvaNia.Application.Insights;

using System;
using System.Linq;
using System.Threading.Tasks;
using Infrastructure.Application.Extensions;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Application.Insights.Configuration;
using Microsoft.ApplicationInsights;
using Microsoft.Owin;

internal sealed class ApplicationInsightsTelemetryOwinMiddleware : OwinMiddleware
{
    private readonly TelemetryClient _telemetryClient;
    private readonly ApplicationInsightsTelemetryEvents _events;

    public ApplicationInsightsTelemetryOwinMiddleware(OwinMiddleware next, ApplicationInsightsTelemetryEvents events = null)
        : base(next)
    {
        _telemetryClient = TelemetryClientPool.GetOrAdd();
        _events = events;
    }

    public override async Task Invoke(IOwinContext context)
    {
        if (!ApplicationInsightsSettings.Instance.TrackIncomingRequests)
        {
            await Next.Invoke(context);
            return;
        }

        // ToDictionary uses the default, case-sensitive comparer, so only a header key spelled
        // exactly "Request-Id" is matched later.
        var requestTelemetry = ApplicationInsightsTelemetry.CreateRequestTelemetry(
            "IN",
            context.Request.Method,
            context.Request.Uri,
            context.Request.Headers.ToDictionary(x => x.Key, x => x.Value.AsEnumerable()));

        // This runs before StartOperation, so the operation starts with any name the callback
        // sets.
        _events?.OnOwinRequestStarted?.Invoke(new ApplicationInsightsRequestTelemetry(requestTelemetry), context);

        var operation = _telemetryClient.StartOperation(requestTelemetry);
        
        try
        {
            await Next.Invoke(context);
        }
        catch (Exception exception)
        {
            requestTelemetry.Success = false;

            // Every exception is rethrown; IsTrackeableException only decides whether it is also
            // recorded.
            if (exception.IsTrackeableException())
            {
                _telemetryClient.TrackException(exception);
            }

            throw;
        }
        finally
        {
            // Unless an exception already marked a failure, success comes from the status code:
            // 2xx or 101 (switching protocols) counts as success. A missing response counts as failure.
            if (context.Response != null)
            {
                requestTelemetry.ResponseCode = context.Response.StatusCode.ToString();
                requestTelemetry.Success = requestTelemetry.Success != false && context.Response.StatusCode is >= 200 and <= 299 or 101;
            }
            else
            {
                requestTelemetry.Success = false;
            }

            _telemetryClient.StopOperation(operation);
        }
    }
}
