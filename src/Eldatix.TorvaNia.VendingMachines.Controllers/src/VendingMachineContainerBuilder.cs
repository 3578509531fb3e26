/*
 * Builds the Autofac container for the vending machine Web API: it registers the API controllers
 * found in this assembly and maps the client factories, event source log, machine events handler,
 * vending machine service and initializer to their interfaces, each as one shared instance.
 */
using Autofac;
using Autofac.Integration.WebApi;
using Eldatix.TorvaNia.AccessControl.DailyUse.Client;
using Eldatix.TorvaNia.Domain.Services.EventSource;
using Eldatix.TorvaNia.Integration.Accessories.Client;
using Eldatix.TorvaNia.Stock.DailyUse.Client;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;
using Eldatix.TorvaNia.VendingMachines.Services;
using Eldatix.TorvaNia.VendingMachines.Services.Contracts;
using System.Reflection;

namespace Eldatix.TorvaNia.VendingMachines.Controllers
{
    internal class VendingMachineContainerBuilder
    {
        public bool IsPerRequest { get; set; }

        private ContainerBuilder _builder;

        public IContainer CreateContainer(bool isPerRequest)
        {
            // A new builder is made on every call, so each call yields a container with its own
            // set of singletons.
            _builder = new ContainerBuilder();
            _builder.RegisterApiControllers(Assembly.GetExecutingAssembly());
            _builder.RegisterType<AccessControlDailyUseClientFactory>().As<IAccessControlDailyUseClientFactory>().SingleInstance();
            _builder.RegisterType<StockDailyUseClientFactory>().As<IStockDailyUseClientFactory>().SingleInstance();
            _builder.RegisterType<AccessoriesIntegrationClientFactory>().As<IAccessoriesIntegrationClientFactory>().SingleInstance();
            // The lambda hands back the existing static log, so every resolution returns that
            // object instead of one Autofac constructs.
            _builder.Register(context => VendingMachinesEventSource.Log).As<IFailureEventSource>().SingleInstance();
            _builder.RegisterType<MachineEventsHandler>().As<IMachineEventsHandler>().SingleInstance();
            
            _builder.RegisterType<VendingMachineService>().As<IVendingMachineService>().SingleInstance();
            
            _builder.RegisterType<VendingMachinesInitializer>().As<IVendingMachinesInitializer>().SingleInstance();
            return _builder.Build();
        }
    }
}
