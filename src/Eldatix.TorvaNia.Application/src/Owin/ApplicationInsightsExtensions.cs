/*
 * Registers Application Insights request telemetry in the OWIN pipeline when settings are
 * configured. Each request whose user yields a customer id is tagged with that id and a user name.
 * Without configuration the builder is returned untouched and no telemetry middleware is added.
 */
using System;
using System.Linq;
using System.Security.Claims;
using Owin;
using Eldatix.TorvaNia.Application.Insights;
using Eldatix.TorvaNia.Application.Insights.Configuration;
using Eldatix.TorvaNia.Application.Insights.Extensions;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Application.Owin
{
    public static class ApplicationInsightsExtensions
    {
        public static IAppBuilder UseApplicationInsights(this IAppBuilder appBuilder)
        {
            if (!ApplicationInsightsSettings.Instance.IsConfigured)
            {
                return appBuilder;
            }
            
            appBuilder.UseApplicationInsightsTelemetry(new ApplicationInsightsTelemetryEvents
            {
                OnOwinRequestStarted = (telemetryRequest, context) =>
                {
                    // Requests whose principal yields no customer id get no extra properties.
                    if (context.Request.User.TryGetCustomerId(out var customerId))
                    {
                        // The user name comes from the single "name" claim when the principal is a
                        // ClaimsPrincipal that has one, otherwise from GetUserName; more than one
                        // "name" claim makes SingleOrDefault throw.
                        var userName = (context.Request.User as ClaimsPrincipal)?.Claims.SingleOrDefault(x => x.Type == "name")?.Value ?? context.Request.User.GetUserName();

                        telemetryRequest.AddProperty("x-selvovel-customer_id", customerId.ToString());
                        telemetryRequest.AddProperty("x-selvovel-user_name", userName);
                    }
                }
            });

            return appBuilder;
        }
    }
}
