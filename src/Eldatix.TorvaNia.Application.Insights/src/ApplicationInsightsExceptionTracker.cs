/*
 * Adapts the application's exception tracker interface to
 * ApplicationInsightsTelemetry.TrackException, which drops the exception when Application Insights
 * is not configured; Global is a shared instance.
 */
namespace Eldatix.TorvaNia.Application.Insights;

using System;
using Infrastructure.Application;

public sealed class ApplicationInsightsExceptionTracker : IApplicationExceptionTracker
{
    public static readonly IApplicationExceptionTracker Global = new ApplicationInsightsExceptionTracker();

    public void TrackException(Exception exception)
    {
        ApplicationInsightsTelemetry.TrackException(exception);
    }
}
