/*
 * Builds the OWIN pipeline for the daily-use notification host. Forwarded headers and exception
 * logging come first, then data protection, query-string token blocking, cookie and IdentityServer
 * bearer authentication, the invalidated-user check and telemetry. SignalR is mapped at
 * /DailyUseNotification, and Web API comes last. One built container supplies both Web API and
 * SignalR. Configuration must run before any logging-settings reload, because the reload handler
 * uses the trace manager it captures; Dispose detaches that handler from the static settings
 * event.
 */
using System;
using System.Web.Http;
using System.Web.Http.ExceptionHandling;
using Autofac;
using Autofac.Integration.WebApi;
using IdentityServer3.AccessTokenValidation;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Tracing;
using Microsoft.Owin;
using Microsoft.Owin.Security.DataProtection;
using Owin;
using Eldatix.TorvaNia.Application;
using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Application.Owin;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Infrastructure.Notifications;
using Eldatix.TorvaNia.Infrastructure.Notifications.CookieAuthentication;
using Eldatix.TorvaNia.Notifications.DailyUse.State;
using Eldatix.TorvaNia.Security.DataProtection;

namespace Eldatix.TorvaNia.Notifications.DailyUse
{
    public class DailyUseNotificationStartUp : IDisposable
    {
        /// <summary>
        /// Set in Configuration and used by the reload handler; null until Configuration runs.
        /// </summary>
        private ITraceManager _traceManager;

        public void Configuration(IAppBuilder appBuilder)
        {
            // must be done as early as possible to only log failures for the host
            appBuilder.UseForwardedHeaders();

            appBuilder.Use<LogExceptionOwinMiddleware>(NotificationEventSource.Log);

            appBuilder.ConfigureOwinHttpListener("DailyUseNotification");

            appBuilder.SetDataProtectionProvider(new PlainKeyProtectionProvider());

            // Placed before both authentication steps so that a token passed in the query string
            // is handled before bearer authentication reads requests.
            appBuilder.Use<QueryStringBearerTokenPreventionOwinMiddleware>();

            appBuilder.UseSignalRCookieAuthentication("DailyUseNotification");

            // Metadata is fetched from the authority on first use rather than at startup.
            appBuilder.UseIdentityServerBearerTokenAuthentication(new IdentityServerBearerTokenAuthenticationOptions
            {
                DelayLoadMetadata = true,
                Authority = $"{ConnectivitySettings.Instance.ShopFloorInterfaceBaseUri}/shopfloorinterfaceidentity",
                RequiredScopes = new[] { "notification_api" },
                NameClaimType = "name",
                RoleClaimType = "role"
            });

            appBuilder.UseInvalidatedUserCheck(
                $"{ConnectivitySettings.Instance.ShopFloorInterfaceBaseUri}/shopfloorinterfaceidentity");

            appBuilder.UseApplicationInsights();

            var httpConfiguration = new System.Web.Http.HttpConfiguration
            {
                IncludeErrorDetailPolicy = System.Web.Http.IncludeErrorDetailPolicy.LocalOnly
            };

            var container = new DailyUseNotificationContainerBuilder().Build();

            // Resolving the singleton here creates the hub-state store at startup instead of on
            // the first hub connection.
            container.Resolve<IHubState>();
            
            container.HubPipeline.AddModule(new LogErrorHubPipelineModule(NotificationEventSource.Log));

            // Kept so that later logging reloads can change the SignalR trace listener.
            _traceManager = container.TraceManager;

            httpConfiguration.DependencyResolver =
                new AutofacWebApiDependencyResolver(container);

            // A single provider instance is handed to SignalR on every resolve.
            var idProvider = new CustomUserIdProvider();
            container.DependencyResolver.Register(typeof(IUserIdProvider), () => idProvider);

            httpConfiguration.Routes.MapHttpRoute("DefaultApi", "{controller}/{action}");

            httpConfiguration.EnsureInitialized();
            httpConfiguration.ApplySignalRCookieAuthentication();

            var hubConfiguration = new HubConfiguration
            {
                EnableDetailedErrors = true,
                EnableJavaScriptProxies = true,
                Resolver = container.DependencyResolver
            };

            // Adds a Service Bus scaleout backplane under the "dailyusenotifications" prefix
            // before SignalR is mapped, matching the cloud hub-state store chosen in the
            // container.
            if (ScalabilitySettings.Instance.SupportScalling)
            {
                container.DependencyResolver.UseServiceBus(ScalabilitySettings.Instance.ServiceBusConnectionString,
                    "dailyusenotifications");
            }

            appBuilder.MapSignalR("/DailyUseNotification", hubConfiguration);

            httpConfiguration.Services.Add(typeof(IExceptionLogger),
                new LogExceptionLogger(NotificationEventSource.Log));

            appBuilder.UseWebApi(httpConfiguration);

            // Subscribes for future reloads, then calls the handler once so the current trace
            // level applies immediately.
            LoggingSettings.Instance.LoggingSettingsReloaded += LoggingSettings_LoggingSettingsReloaded;
            LoggingSettings_LoggingSettingsReloaded(null, EventArgs.Empty);
        }

        /// <summary>
        /// Unsubscribes from the static event so the settings singleton no longer references this
        /// instance.
        /// </summary>
        public void Dispose()
        {
            LoggingSettings.Instance.LoggingSettingsReloaded -= LoggingSettings_LoggingSettingsReloaded;
        }

        private void LoggingSettings_LoggingSettingsReloaded(object sender, EventArgs e)
        {
            _traceManager.SetListener(LoggingSettings.Instance.SignalRHubServerTraceLevel, NotificationEventSource.Log, "DailyUseNotifications");
        }
    }
}
