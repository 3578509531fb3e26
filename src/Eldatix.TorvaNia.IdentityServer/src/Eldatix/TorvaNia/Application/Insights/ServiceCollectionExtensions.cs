/*
 * Registers Application Insights telemetry for the service and adds a processor that filters
 * telemetry items using the settings in ApplicationInsightsSettings.Instance. The connection
 * string comes from those same settings. Every item passes through the checks in Process in a
 * fixed order, and it is forwarded to the next processor only if no check drops it. The settings
 * are read on every call rather than captured at registration.
 */
using Microsoft.ApplicationInsights.AspNetCore.Extensions;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Eldatix.TorvaNia.Configuration;
using System.Net.Http;

namespace Eldatix.TorvaNia.Application.Insights
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddApplicationInsights(this IServiceCollection services)
        {
            return services.AddApplicationInsightsTelemetry(options =>
            {
                // When ConnectionString is null or empty, a string is built from Key,
                // IngestionEndpoint and LiveEndpoint, for example
                // "InstrumentationKey=k;IngestionEndpoint=i;LiveEndpoint=l". Otherwise the
                // configured string is used unchanged.
                options.ConnectionString = string.IsNullOrEmpty(ApplicationInsightsSettings.Instance.ConnectionString)
                    ? $"InstrumentationKey={ApplicationInsightsSettings.Instance.Key};" +
                        $"IngestionEndpoint={ApplicationInsightsSettings.Instance.IngestionEndpoint};" +
                        $"LiveEndpoint={ApplicationInsightsSettings.Instance.LiveEndpoint}"
                    : ApplicationInsightsSettings.Instance.ConnectionString;
            })
            .AddApplicationInsightsTelemetryProcessor<SettingsTelemetryProcessor>();
        }

        private class SettingsTelemetryProcessor : ITelemetryProcessor
        {
            /// <summary>
            /// Next processor in the chain. An item is dropped simply by returning before this
            /// processor is called.
            /// </summary>
            private readonly ITelemetryProcessor _next;
            private readonly IHttpContextAccessor _httpContextAccessor;

            public SettingsTelemetryProcessor(ITelemetryProcessor next, IHttpContextAccessor httpContextAccessor)
            {
                _next = next;
                _httpContextAccessor = httpContextAccessor;
            }

            public void Process(ITelemetry item)
            {
                // Master switch: when no tracking is enabled, every item is dropped before any of
                // the per-kind checks run.
                if (!ApplicationInsightsSettings.Instance.IsAnyEnabled)
                {
                    return;
                }

                if (!ApplicationInsightsSettings.Instance.TrackOutgoingRequests && IsOutgoingRequestTelemetry(item))
                {
                    return;
                }

                if (!ApplicationInsightsSettings.Instance.TrackIncomingRequests && IsIncomingRequestTelemetry(item))
                {
                    return;
                }

                if (!ApplicationInsightsSettings.Instance.TrackSqlCommands && IsSqlCommandTelemetry(item))
                {
                    return;
                }

                if (!ApplicationInsightsSettings.Instance.TrackDependencies && IsGenericDependency(item))
                {
                    return;
                }

                // Exceptions recorded while the current request's RequestAborted token is
                // cancelled are dropped. When there is no current HttpContext, this check never
                // drops anything.
                if (IsRequestCancelledTelemetry(item, _httpContextAccessor.HttpContext))
                {
                    return;
                }

                _next?.Process(item);
            }

            private static bool IsOutgoingRequestTelemetry(ITelemetry item)
            {
                // Type is compared after ToLower, so "HTTP" and "Http" both match. A null Type
                // never matches.
                return item is DependencyTelemetry dependencyTelemetry && dependencyTelemetry.Type?.ToLower() == "http";
            }

            private static bool IsIncomingRequestTelemetry(ITelemetry item)
            {
                return item is RequestTelemetry;
            }

            private static bool IsSqlCommandTelemetry(ITelemetry item)
            {
                return item is DependencyTelemetry dependencyTelemetry && dependencyTelemetry.Type?.ToLower() == "sql";
            }

            private static bool IsRequestCancelledTelemetry(ITelemetry item, HttpContext httpContext)
            {
                return item is ExceptionTelemetry && httpContext?.RequestAborted.IsCancellationRequested == true;
            }

            private static bool IsGenericDependency(ITelemetry item)
            {
                // Matches only dependencies that are neither SQL nor HTTP. This means
                // TrackDependencies does not govern those two kinds, which have their own flags
                // above.
                return item is DependencyTelemetry telemetry && !IsSqlCommandTelemetry(telemetry) && !IsOutgoingRequestTelemetry(telemetry);
            }
        }
    }
}
