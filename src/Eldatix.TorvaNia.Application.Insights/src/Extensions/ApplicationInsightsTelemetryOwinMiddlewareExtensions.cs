/*
 * Adds ApplicationInsightsTelemetryOwinMiddleware to an OWIN pipeline, passing the optional events
 * object to its constructor as the argument after the next middleware.
 */
namespace Eldatix.TorvaNia.Application.Insights.Extensions;

using Configuration;
using Owin;

public static class ApplicationInsightsTelemetryOwinMiddlewareExtensions
{
    public static IAppBuilder UseApplicationInsightsTelemetry(this IAppBuilder appBuilder, ApplicationInsightsTelemetryEvents events = null)
    {
        return appBuilder.Use<ApplicationInsightsTelemetryOwinMiddleware>(events);
    }
}
