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
using Microsoft.AspNet.OData.Routing;
using Microsoft.AspNet.OData.Routing.Conventions;
using Microsoft.OData;
using Microsoft.OData.Edm;
using Microsoft.OData.UriParser;
using Newtonsoft.Json.Converters;
using Owin;
using Eldatix.TorvaNia.Application;
using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Application.Filters;
using Eldatix.TorvaNia.Application.Owin;
using Eldatix.TorvaNia.Application.Security;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Infrastructure.Application;
using Eldatix.TorvaNia.Settings.Crosscutting;

namespace Eldatix.TorvaNia.Settings.Controllers
{
    /// <summary>
    /// Sets up the Owin stack of the settings module: admin portal bearer tokens, the settings
    /// container and controllers, the OData route of the settings model and the Web API routes.
    /// </summary>
    public class SettingsStartup : IDisposable
    {
        private const string Module = "Settings";

        private HttpConfiguration _config;

        public void Configuration(IAppBuilder appBuilder)
        {
            appBuilder.UseForwardedHeaders();
            appBuilder.Use<LogExceptionOwinMiddleware>(SettingsEventSource.Log);
            appBuilder.ConfigureOwinHttpListener(Module);

            _config = new HttpConfiguration();
            _config.IncludeErrorDetailPolicy = IncludeErrorDetailPolicy.LocalOnly;
            _config.Services.Add(typeof(IExceptionLogger), new LogExceptionLogger(SettingsEventSource.Log));

            appBuilder.UseIdentityServerBearerTokenAuthentication(new IdentityServerBearerTokenAuthenticationOptions
            {
                DelayLoadMetadata = true,
                Authority = ConnectivitySettings.Instance.AdministrationBaseUri + "/adminportalidentity",
                RequiredScopes = new[] { "admin_portal_api" },
                NameClaimType = "name",
                RoleClaimType = "role"
            });

            appBuilder.UseInvalidatedUserCheck(ConnectivitySettings.Instance.AdministrationBaseUri + "/adminportalidentity");

            appBuilder.UseApplicationInsights();

            IContainer container = SettingsModuleContainerBuilder.Build(true);

            appBuilder.UseResourceAuthorization(new EntityAuthorization(new SettingsAccessControlProvider()));

            _config.Filters.Add(new AuthorizeAttribute());

            IEdmModel edmModel = SettingsModelBuilder.GetEdmModel();
            _config.MapODataServiceRoute("OData", "", builder => builder
                .AddService(ServiceLifetime.Singleton, sp => edmModel)
                .AddService<IODataPathHandler>(ServiceLifetime.Singleton, sp => new KnownSegmentsODataPathHandler())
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
                new LogExceptionFilterAttribute(SettingsEventSource.Log)
            });

            _config.Formatters.JsonFormatter.SerializerSettings.Converters.Add(new StringEnumConverter());

            _config.EnsureInitialized();

            appBuilder.DisposeContainerOnAppDisposing(container);

            appBuilder.UseAutofacWebApi(_config);
            appBuilder.UseWebApi(_config);
        }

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
        /// Disposes the Web API configuration made at startup.
        /// </summary>
        public void Dispose()
        {
            _config?.Dispose();
        }
    }
}
