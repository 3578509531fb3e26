/*
 * Configures the module's OWIN pipeline and Web API at startup, and migrates its database through
 * a separate static entry point. Configuration registers middleware in request order: forwarded
 * headers, exception logging, listener setup, bearer-token validation against the shop-floor
 * identity authority, the invalidated-user check, telemetry, the device-id middleware, resource
 * authorization and finally Web API. The Autofac container built there supplies the controllers
 * and the access-control provider, which both the authorization middleware and the OData
 * serializer provider use. Configuration must run before Dispose, because the HttpConfiguration
 * that Dispose releases is created only there.
 */
using Autofac;
using Autofac.Integration.WebApi;
using IdentityServer3.AccessTokenValidation;
using Microsoft.OData;
using Microsoft.OData.Edm;
using Microsoft.OData.UriParser;
using Microsoft.AspNet.OData;
using Newtonsoft.Json.Converters;
using Owin;
using Eldatix.TorvaNia.Application;
using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Application.Filters;
using Eldatix.TorvaNia.Application.Owin;
using Eldatix.TorvaNia.Application.Security;
using Eldatix.TorvaNia.Application.Security.Contracts;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Events.Services.Filters;
using Eldatix.TorvaNia.Infrastructure.Application;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Crosscutting;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Cors;
using System.Web.Http.ExceptionHandling;
using System.Web.Http.Filters;
using Microsoft.AspNet.OData.Extensions;
using Microsoft.AspNet.OData.Formatter;
using Microsoft.AspNet.OData.Formatter.Deserialization;
using Microsoft.AspNet.OData.Formatter.Serialization;
using Microsoft.AspNet.OData.Routing;
using Microsoft.AspNet.OData.Routing.Conventions;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    /// <summary>
    /// Provides application-level configuration, initialization, and compositionservices for the TorvaNia module.
    /// Used at application startup to set up the Owin stack and create the application container.
    /// </summary>
    public class StockDailyUseStartup : IDisposable
    {
        /// <summary>
        /// Names the module for the listener setup, the system-event exception filter and the log
        /// entry written when migrations are disabled.
        /// </summary>
        private const string Module = "StockDailyUse";
        /// <summary>
        /// Action name handed to AuthorizedEntitySerializerProvider together with the
        /// access-control provider.
        /// </summary>
        private const string GetAction = "GetShopFloorInterface";

        private readonly IWorkflowFactory _workflowFactory;

        /// <summary>
        /// Null until Configuration runs; Dispose relies on it being set.
        /// </summary>
        private HttpConfiguration _config;

        public StockDailyUseStartup(IWorkflowFactory workflowFactory)
        {
            _workflowFactory = workflowFactory;
        }

        /// <summary>
        /// To initialize the Owin stack
        /// </summary>
        /// <param name="appBuilder"></param>
        public void Configuration(IAppBuilder appBuilder)
        {
            StockEventSource.DailyUseInstanceLog.StockModuleStarting();
            // Registered first, so every later stage of the pipeline runs after the forwarded
            // headers have been applied.
            appBuilder.UseForwardedHeaders();
            // Sits ahead of everything registered below, including Web API, so exceptions escaping
            // those stages pass through it.
            appBuilder.Use<LogExceptionOwinMiddleware>(StockEventSource.DailyUseInstanceLog);
            appBuilder.ConfigureOwinHttpListener(Module);

            _config = new HttpConfiguration();
            // Error details are put into responses only for requests from the local machine.
            _config.IncludeErrorDetailPolicy = IncludeErrorDetailPolicy.LocalOnly;

            // Allows any origin, header and method. The fourth argument lists the response headers
            // that browser scripts may read.
            var corsAttr = new EnableCorsAttribute("*", "*", "*", "DataServiceVersion, MaxDataServiceVersion");
            _config.EnableCors(corsAttr);

            _config.Services.Add(typeof(IExceptionLogger),
                new LogExceptionLogger(StockEventSource.DailyUseInstanceLog));
            //Use Custom OdataPath Converter for Backslash(%5C) and forwardslash(%2F) in KeyAsserts
            appBuilder.UseIdentityServerBearerTokenAuthentication(new IdentityServerBearerTokenAuthenticationOptions
            {
                DelayLoadMetadata = true,
                Authority = ConnectivitySettings.Instance.ShopFloorInterfaceBaseUri + "/shopfloorinterfaceidentity",
                RequiredScopes = new[] { "shop_floor_interface_api" },
                NameClaimType = "name",
                RoleClaimType = "role"
            });

            // Uses the same authority as the token validation above and is registered after it, so
            // it sees the principal that validation produced.
            appBuilder.UseInvalidatedUserCheck(ConnectivitySettings.Instance.ShopFloorInterfaceBaseUri + "/shopfloorinterfaceidentity");

            appBuilder.UseApplicationInsights();

            // Runs after authentication and before resource authorization. The controllers read
            // the device id through Request.GetDeviceId().
            appBuilder.Use<EnsureDeviceIdOwinMiddleware>(StockEventSource.DailyUseInstanceLog);

            // This container resolves the controllers and is disposed with the app. The
            // system-event exception filter below gets a second container, built with false.
            IContainer container = new DailyUseContainerBuilder().CreateContainer(_workflowFactory, true);

            var accessControlProvider = container.Resolve<IAccessControlProvider>();
            // The same provider instance is captured for the OData serializer provider, so entity
            // authorization and serialization consult one source.
            appBuilder.UseResourceAuthorization(new EntityAuthorization(accessControlProvider));

            // This global AuthorizeAttribute rejects unauthenticated callers before any action
            // runs, including the integration actions that later replace the principal.
            _config.Filters.Add(new AuthorizeAttribute());

            // OData 7: enum values without their type prefix and unqualified operation names are taken by the route's URI
            // resolver, and the OData controllers' own formatters find the authorizing serializer in the route's services
            // (below). Requests on the Web API routes get services that write no OData payload. No query option is allowed
            // on a property unless enabled; OData 5 allowed them all.
            _config.Count().Filter().OrderBy().Expand().Select().MaxTop(null);
            _config.EnableDependencyInjection(builder => builder.AddService<ODataSerializerProvider>(ServiceLifetime.Singleton,
                sp => new NoODataPayloadSerializerProvider(sp)));
            // Attribute routes are added to the route table before the OData and conventional
            // routes mapped below.
            _config.MapHttpAttributeRoutes();

            SwaggerConfig.Register(_config);

            // Built once here and returned by the singleton factory registered in the OData
            // route's container.
            IEdmModel edmModel = DailyUseModelBuilder.GetEdmModel();
            _config.MapODataServiceRoute(
                "OData",                  // route name
                "",          // odata path prefix           
                builder => builder
                    .AddService(ServiceLifetime.Singleton, sp => edmModel)
                    // Handles forward and backward slash escaping in odata keys. This can only handle a single "/" or "\"
                    .AddService<IODataPathHandler>(ServiceLifetime.Singleton, sp => new KnownSegmentsODataPathHandler())
                    .AddService<IEnumerable<IODataRoutingConvention>>(ServiceLifetime.Singleton,
                        sp => ODataRoutingConventions.CreateDefaultWithAttributeRouting("OData", _config))
                    .AddService<ODataUriResolver>(ServiceLifetime.Singleton, sp => new UnqualifiedCallAndEnumPrefixFreeResolver())
                    .AddService<ODataSerializerProvider>(ServiceLifetime.Singleton,
                        sp => new AuthorizedEntitySerializerProvider(sp, GetAction, accessControlProvider)) // custom serializers
                    .AddService<ODataDeserializerProvider>(ServiceLifetime.Singleton, sp => new DefaultODataDeserializerProvider(sp)));

            // Map default HTTP route after the OData route; otherwise, we end up with 
            // two OData routes: one with prefix ("odata/<ODATA ROUTE>") thanks to the custom routing conventions,
            // and one without.
            _config.Routes.MapHttpRoute(
                    name: "ActionApi",
                    routeTemplate: "{controller}/{action}/{id}",
                    defaults: new { id = RouteParameter.Optional });

            // A call such as POST StockDailyUseIntegration/ConsumeTransaction fits the ActionApi
            // template above, with the controller name losing its Controller suffix. DefaultApi
            // takes {controller}/{id} paths that have no action segment.
            _config.Routes.MapHttpRoute(
                    name: "DefaultApi",
                    routeTemplate: "{controller}/{id}",
                    defaults: new { id = RouteParameter.Optional });

            var resolver = new AutofacWebApiDependencyResolver(container);
            // From here on, controllers and their constructor services are resolved from the
            // Autofac container.
            _config.DependencyResolver = resolver;

            // Global filters for every action: responses are marked no-cache, exceptions are
            // logged, and exceptions are raised as system events for this module through a
            // container of their own.
            _config.Filters.AddRange(new IFilter[]
            {
                new NoCacheActionFilterAttribute(),
                new LogExceptionFilterAttribute(StockEventSource.DailyUseInstanceLog),
                new SystemEventExceptionFilterAttribute(new DailyUseContainerBuilder().CreateContainer(_workflowFactory, false), Module)
            });

            // Affects the plain JSON formatter only: enum values are written by member name
            // instead of by number.
            _config.Formatters.JsonFormatter.SerializerSettings.Converters.Add(new StringEnumConverter());

            // Finalizes the configuration, attribute routes included, before it is handed to the
            // OWIN pipeline.
            _config.EnsureInitialized();

            // Ties the container's lifetime to the app, so its components are disposed on
            // shutdown.
            appBuilder.DisposeContainerOnAppDisposing(container);

            // Must come before UseWebApi, so that Autofac's per-request lifetime scope exists when
            // Web API handles the request.
            appBuilder.UseAutofacWebApi(_config);
            appBuilder.UseWebApi(_config);

            // Sets the value that |DataDirectory| placeholders in connection strings resolve to,
            // here the process's current directory.
            AppDomain.CurrentDomain.SetData("DataDirectory", Directory.GetCurrentDirectory());
            StockEventSource.DailyUseInstanceLog.StockModuleStarted();
        }

        /// <summary>
        /// Static and independent of Configuration. Depending on the environment setting, it either
        /// turns automatic migrations off and logs that for this module, or migrates the database.
        /// </summary>
        public static void OnStart()
        {
            var databaseManagement = new DatabaseManagement();

            if (EnvironmentSettings.Instance.DisableAutomaticMigrations)
            {
                databaseManagement.DisableMigration();
                TorvaNiaEventSource.Log.AutomaticMigrationsDisabledForModule(Module);
            }
            else
            {
                databaseManagement.Migrate();
            }
        }

        /// <summary>
        /// The serializers of requests on the Web API routes: none, so the OData formatters leave their answers (errors
        /// included) to the other formatters.
        /// </summary>
        private sealed class NoODataPayloadSerializerProvider : DefaultODataSerializerProvider
        {
            public NoODataPayloadSerializerProvider(IServiceProvider rootContainer)
                : base(rootContainer)
            {
            }

            public override ODataSerializer GetODataPayloadSerializer(Type type, HttpRequestMessage request) => null;
        }

        /// <summary>
        /// Disposes a few resources obtained at startup
        /// </summary>
        public void Dispose()
        {
            // Throws if Configuration never ran, because _config is assigned only there.
            _config.Dispose();
        }
    }
}
