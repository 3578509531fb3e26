using System.Web.Http;
using Autofac.Integration.WebApi;
using Eldatix.CD.Module.Owin;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Integration.Apex.Client;
using Eldatix.TorvaNia.VendingMachines.Controllers;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;
using IdentityServer3.AccessTokenValidation;
using Owin;

namespace Eldatix.TorvaNia.VendingMachines.Module
{
    /// <summary>
    /// Hosts the vending machine controllers on the module's "uri": the controllers and services come
    /// from the vending machine container, routes are {controller}/{action}. Callers bring a bearer token
    /// of the shop-floor identity server (the jobs read the user's customer from it); requests without one get 401.
    /// </summary>
    public sealed class VendingMachinesModuleEntryPoint : CDOwinModuleEntryPoint
    {
        protected override void OnStart()
        {
            this.AddEventSource(VendingMachinesEventSource.Log);
            this.AddEventSource(ApexClientEventSource.Log);

            base.OnStart();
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
            var container = new VendingMachineContainerBuilder().CreateContainer(false);
            config.DependencyResolver = new AutofacWebApiDependencyResolver(container);
            config.Filters.Add(new AuthorizeAttribute());
            config.Routes.MapHttpRoute("VendingMachine", "{controller}/{action}");
        }
    }
}
