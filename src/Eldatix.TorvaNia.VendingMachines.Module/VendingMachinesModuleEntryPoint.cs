using System.Web.Http;
using Autofac.Integration.WebApi;
using Eldatix.CD.Module.Owin;
using Eldatix.TorvaNia.VendingMachines.Controllers;
using Owin;

namespace Eldatix.TorvaNia.VendingMachines.Module
{
    /// <summary>
    /// Hosts the vending machine controllers on the module's "uri": the controllers and services come
    /// from the vending machine container, routes are {controller}/{action}.
    /// </summary>
    public sealed class VendingMachinesModuleEntryPoint : CDOwinModuleEntryPoint
    {
        protected override void ConfigureWebApi(IAppBuilder app, HttpConfiguration config)
        {
            var container = new VendingMachineContainerBuilder().CreateContainer(false);
            config.DependencyResolver = new AutofacWebApiDependencyResolver(container);
            config.Routes.MapHttpRoute("VendingMachine", "{controller}/{action}");
        }
    }
}
