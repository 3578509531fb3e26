using System;
using System.Collections.Generic;
using System.Web.Http;
using System.Web.Http.ExceptionHandling;
using System.Web.Http.Filters;
using Autofac;
using Autofac.Integration.WebApi;
using IdentityServer3.AccessTokenValidation;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Extensions;
using Microsoft.AspNet.OData.Routing.Conventions;
using Microsoft.OData;
using Microsoft.OData.Edm;
using Microsoft.OData.UriParser;
using Newtonsoft.Json.Converters;
using Owin;
using Eldatix.TorvaNia.AccessControl.Crosscutting;
using Eldatix.TorvaNia.Application;
using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Application.Filters;
using Eldatix.TorvaNia.Application.Owin;
using Eldatix.TorvaNia.Configuration;

namespace Eldatix.TorvaNia.AccessControl.DailyUse
{
    /// <summary>
    /// Sets up the Owin stack of the daily-use access-control module: shop floor interface bearer
    /// tokens, the daily-use access-control container and controllers, the OData route of its model
    /// and the Web API routes.
    /// </summary>
    public class AccessControlDailyUseStartup : IDisposable
    {
        private const string Module = "AccessControlDailyUse";

        private HttpConfiguration _config;

        public void Configuration(IAppBuilder appBuilder)
        {
            AccessControlEventSource.Log.AccessControlModuleStarting();
            appBuilder.UseForwardedHeaders();
            appBuilder.Use<LogExceptionOwinMiddleware>(AccessControlEventSource.Log);
            appBuilder.ConfigureOwinHttpListener(Module);

            _config = new HttpConfiguration();
            _config.IncludeErrorDetailPolicy = IncludeErrorDetailPolicy.LocalOnly;
            _config.Services.Add(typeof(IExceptionLogger), new LogExceptionLogger(AccessControlEventSource.Log));

            appBuilder.UseIdentityServerBearerTokenAuthentication(new IdentityServerBearerTokenAuthenticationOptions
            {
                DelayLoadMetadata = true,
                Authority = ConnectivitySettings.Instance.ShopFloorInterfaceBaseUri + "/shopfloorinterfaceidentity",
                RequiredScopes = new[] { "shop_floor_interface_api" },
                NameClaimType = "name",
                RoleClaimType = "role"
            });

            appBuilder.UseInvalidatedUserCheck(ConnectivitySettings.Instance.ShopFloorInterfaceBaseUri + "/shopfloorinterfaceidentity");

            appBuilder.UseApplicationInsights();

            IContainer container = new DailyUseAccessControlContainerBuilder().CreateContainer(true);

            _config.Filters.Add(new AuthorizeAttribute());

            // OData 7 allows no query option on a property unless enabled; OData 5 allowed them all.
            _config.Count().Filter().OrderBy().Expand().Select().MaxTop(null);

            IEdmModel edmModel = DailyUseAccessControlModelBuilder.GetEdmModel();
            _config.MapODataServiceRoute("OData", "", builder => builder
                .AddService(ServiceLifetime.Singleton, sp => edmModel)
                .AddService<IEnumerable<IODataRoutingConvention>>(ServiceLifetime.Singleton,
                    sp => ODataRoutingConventions.CreateDefaultWithAttributeRouting("OData", _config))
                .AddService<ODataUriResolver>(ServiceLifetime.Singleton, sp => new UnqualifiedCallAndEnumPrefixFreeResolver()));

            // Mapped after the OData route, so paths that are not OData reach the controllers' actions.
            _config.Routes.MapHttpRoute(
                name: "ActionApi",
                routeTemplate: "{controller}/{action}/{id}",
                defaults: new { id = RouteParameter.Optional });

            _config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "{controller}/{id}",
                defaults: new { id = RouteParameter.Optional });

            _config.DependencyResolver = new AutofacWebApiDependencyResolver(container);

            _config.Filters.AddRange(new IFilter[]
            {
                new NoCacheActionFilterAttribute(),
                new LogExceptionFilterAttribute(AccessControlEventSource.Log)
            });

            _config.Formatters.JsonFormatter.SerializerSettings.Converters.Add(new StringEnumConverter());

            _config.EnsureInitialized();

            appBuilder.DisposeContainerOnAppDisposing(container);

            appBuilder.UseAutofacWebApi(_config);
            appBuilder.UseWebApi(_config);

            AccessControlEventSource.Log.AccessControlModuleStarted();
        }

        /// <summary>
        /// Disposes the Web API configuration made at startup.
        /// </summary>
        public void Dispose()
        {
            _config?.Dispose();
        }
    }
}
