/*
 * Disposable handle for a custom operation recorded as RequestTelemetry. The constructor builds
 * and starts it, the fluent methods set its outcome or attach traces and exceptions, and Dispose
 * stops it. Exceptions and messages are given the operation's id so they group with it.
 */
namespace Eldatix.TorvaNia.Application.Insights.Operations;

using System;
using System.Collections.Generic;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;

internal sealed class ApplicationInsightsOperation : IApplicationInsightsOperation
{
    private readonly TelemetryClient _telemetryClient;
    private readonly IOperationHolder<RequestTelemetry> _operationHolder;

    public ApplicationInsightsOperation(TelemetryClient telemetryClient, string name, string type,  IDictionary<string, string> parameters)
    {
        _telemetryClient = telemetryClient;

        // RequestTelemetry carries no x-selvovel-telemetry_type tag, so SettingsTelemetryProcessor
        // filters it only through IsAnyEnabled, unless a parameter supplies that key.
        var telemetry = new RequestTelemetry {Name = name};

        if (parameters != null)
        {
            foreach (var parameter in parameters)
            {
                // A duplicate key, or a later use of one of the reserved "x-selvovel-operation-*"
                // keys, makes Add throw.
                telemetry.Properties.Add(parameter.Key, parameter.Value);
            }
        }

        if (type != null)
        {
            telemetry.Properties.Add("x-selvovel-operation-type", type);
        }

        _operationHolder = telemetryClient.StartOperation(telemetry);
    }

    public IApplicationInsightsOperation Failed(string result)
    {
        _operationHolder.Telemetry.Success = false;
        // The result key is added on each call, so a second Success or Failed call on one
        // operation throws.
        _operationHolder.Telemetry.Properties.Add("x-selvovel-operation-result", result);
        return this;
    }

    public IApplicationInsightsOperation Success(string result)
    {
        _operationHolder.Telemetry.Success = true;
        _operationHolder.Telemetry.Properties.Add("x-selvovel-operation-result", result);
        return this;
    }

    public IApplicationInsightsOperation TrackException(Exception exception)
    {
        var exceptionTelemetry = new ExceptionTelemetry(exception);
        // Only the operation id is set here, not the parent id.
        exceptionTelemetry.Context.Operation.Id = _operationHolder.Telemetry.Context.Operation.Id;
        _telemetryClient.TrackException(exceptionTelemetry);
        return this;
    }

    public IApplicationInsightsOperation TrackMessage(string message)
    {
        var traceTelemetry = new TraceTelemetry(message, SeverityLevel.Information);
        traceTelemetry.Context.Operation.Id = _operationHolder.Telemetry.Context.Operation.Id;
        _telemetryClient.TrackTrace(traceTelemetry);
        return this;
    }

    public void Dispose()
    {
        // Without Dispose the operation is never stopped.
        _telemetryClient.StopOperation(_operationHolder);
    }
}
