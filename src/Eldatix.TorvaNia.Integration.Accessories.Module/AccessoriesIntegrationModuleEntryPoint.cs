using System.Web.Http;
using Autofac;
using Autofac.Integration.WebApi;
using Eldatix.CD.Module.Owin;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Integration.Accessories.Contracts.Services;
using Eldatix.TorvaNia.Integration.Accessories.Crosscutting;
using Eldatix.TorvaNia.Integration.Accessories.Services;
using IdentityServer3.AccessTokenValidation;
using Owin;

namespace Eldatix.TorvaNia.Integration.Accessories.Module
{
    /// <summary>
    /// Hosts the accessories integration on the module's "uri": the services come from
    /// AccessoriesIntegrationServicesModule, the controllers serve under AccessoriesIntegration/ and take a
    /// bearer token of the shop-floor identity server (401 without one). On start the listening service is
    /// made (it starts its key listening window) and the update checks start; on stop the checks stop and
    /// the container disposes the listening service.
    /// </summary>
    public sealed class AccessoriesIntegrationModuleEntryPoint : CDOwinModuleEntryPoint
    {
        private IContainer _container;
        private IUpdateService _updateService;

        protected override void OnStart()
        {
            this.AddEventSource(AccessoriesIntegrationEventSource.Log);

            var builder = new ContainerBuilder();
            builder.RegisterModule(new AccessoriesIntegrationServicesModule());
            builder.RegisterApiControllers(typeof(AccessoriesIntegrationModuleEntryPoint).Assembly);
            _container = builder.Build();

            base.OnStart();

            _container.Resolve<IListeningService>();
            _updateService = _container.Resolve<IUpdateService>();
            _updateService.StartUpdateCheckAsync();
        }

        protected override void ConfigureWebApi(IAppBuilder app, HttpConfiguration config)
        {
            app.UseIdentityServerBearerTokenAuthentication(new IdentityServerBearerTokenAuthenticationOptions
            {
                DelayLoadMetadata = true,
                Authority = ConnectivitySettings.Instance.ShopFloorInterfaceBaseUri + "/shopfloorinterfaceidentity",
                RequiredScopes = new[] { "shop_floor_interface_api" },
                NameClaimType = "name",
                RoleClaimType = "role"
            });
            config.DependencyResolver = new AutofacWebApiDependencyResolver(_container);
            config.Filters.Add(new AuthorizeAttribute());
            config.MapHttpAttributeRoutes();
            config.Routes.MapHttpRoute("DefaultApi", "AccessoriesIntegration/{controller}/{action}");
        }

        protected override void OnStop()
        {
            base.OnStop();

            _updateService?.StopUpdateCheck();
            _container?.Dispose();
        }
    }
}
