namespace Eldatix.TorvaNia.Application.Insights.Operations;

using System;

/// <summary>
/// A started operation; Dispose stops it and sends it.
/// </summary>
public interface IApplicationInsightsOperation : IDisposable
{
    IApplicationInsightsOperation Failed(string result);

    IApplicationInsightsOperation Success(string result);

    IApplicationInsightsOperation TrackException(Exception exception);

    IApplicationInsightsOperation TrackMessage(string message);
}
