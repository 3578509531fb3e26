/*
 * Sets up Application Insights for outgoing HTTP calls and for the process-wide telemetry
 * configuration. CreateTelemetryDelegationHandler wraps a message handler so that each outgoing
 * request is tagged with the caller's customer id and user name, read from the thread's current
 * principal. InitializeActiveConfigurationFromSettings fills TelemetryConfiguration.Active from
 * settings and inserts SettingsTelemetryProcessor into its processor chain. It does nothing when
 * settings are not configured.
 */
using System.Net.Http;
using System.Threading;
using Microsoft.ApplicationInsights.Extensibility;
using Eldatix.TorvaNia.Application.Insights;
using Eldatix.TorvaNia.Application.Insights.Configuration;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Application.Owin
{
    public static class ApplicationInsightsHelper
    {
        public static ApplicationInsightTelemetryDelegatingHandler CreateTelemetryDelegationHandler(HttpMessageHandler messageHandler)
        {
            return new ApplicationInsightTelemetryDelegatingHandler(messageHandler, new ApplicationInsightsTelemetryEvents
            {
                OnHttpRequestStarted = (telemetryRequest, requestMessage) =>
                {
                    // The principal is read as each request starts, so the tags follow whichever
                    // principal is current on the sending thread; without a customer id nothing is
                    // added.
                    if (Thread.CurrentPrincipal.TryGetCustomerId(out var customerId))
                    {
                        var userName = Thread.CurrentPrincipal.GetUserName();
                        telemetryRequest.AddProperty("x-selvovel-user_name", userName);
                        telemetryRequest.AddProperty("x-selvovel-customer_id", customerId.ToString());
                    }
                }
            });
        }

        public static void InitializeActiveConfigurationFromSettings()
        {
            if (!ApplicationInsightsSettings.Instance.IsConfigured)
            {
                return;
            }
            
            // An explicit connection string wins; otherwise one is assembled from the
            // instrumentation key and the ingestion and live endpoints.
            TelemetryConfiguration.Active.ConnectionString =
                string.IsNullOrEmpty(ApplicationInsightsSettings.Instance.ConnectionString) 
                    ? $"InstrumentationKey={ApplicationInsightsSettings.Instance.Key};IngestionEndpoint={ApplicationInsightsSettings.Instance.IngestionEndpoint};LiveEndpoint={ApplicationInsightsSettings.Instance.LiveEndpoint}"
                    : ApplicationInsightsSettings.Instance.ConnectionString;
            // Build must run for the processor added with Use to enter the default sink's chain.
            TelemetryConfiguration.Active.DefaultTelemetrySink.TelemetryProcessorChainBuilder
                .Use(next => new SettingsTelemetryProcessor(next)).Build();
        }
    }
}
