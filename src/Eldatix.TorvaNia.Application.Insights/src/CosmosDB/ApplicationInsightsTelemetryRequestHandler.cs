namespace Eldatix.TorvaNia.Application.Insights.CosmosDB;

using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.Azure.Cosmos;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Application.Insights.Configuration;

/// <summary>
/// Records each Cosmos DB request as a dependency, tagged so SettingsTelemetryProcessor can drop
/// them when Cosmos DB tracking is off.
/// </summary>
public sealed class ApplicationInsightsTelemetryRequestHandler : RequestHandler
{
    private readonly TelemetryClient _telemetryClient;
    private readonly ApplicationInsightsTelemetryEvents _events;

    public ApplicationInsightsTelemetryRequestHandler(ApplicationInsightsTelemetryEvents events = null)
    {
        _telemetryClient = TelemetryClientPool.GetOrAdd();
        _events = events;
    }

    public override async Task<ResponseMessage> SendAsync(RequestMessage request, CancellationToken cancellationToken)
    {
        if (!ApplicationInsightsSettings.Instance.TrackCosmosDbCommands)
        {
            return await base.SendAsync(request, cancellationToken);
        }

        var dependencyTelemetry =
            new DependencyTelemetry
            {
                Name = $"{request.Method} {request.RequestUri?.OriginalString}",
                Type = "Azure DocumentDB"
            };

        dependencyTelemetry.Properties.Add("x-selvovel-telemetry_type", "cosmosdb-command");

        _events?.OnCosmosRequestStarted?.Invoke(new ApplicationInsightsDependencyTelemetry(dependencyTelemetry), request);

        if (Activity.Current != null)
        {
            dependencyTelemetry.Context.Operation.ParentId = Activity.Current.SpanId.ToString();
        }

        var operation = _telemetryClient.StartOperation(dependencyTelemetry);

        ResponseMessage responseMessage = null;

        try
        {
            responseMessage = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            return responseMessage;
        }
        catch (Exception exception)
        {
            dependencyTelemetry.Success = false;
            _telemetryClient.TrackException(exception);
            throw;
        }
        finally
        {
            if (responseMessage != null)
            {
                dependencyTelemetry.ResultCode = ((int)responseMessage.StatusCode).ToString();
                dependencyTelemetry.Success = responseMessage.IsSuccessStatusCode;
            }
            else
            {
                dependencyTelemetry.Success = false;
            }

            _telemetryClient.StopOperation(operation);
        }
    }
}
