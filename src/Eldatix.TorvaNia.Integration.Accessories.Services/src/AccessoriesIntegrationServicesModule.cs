/*
 * Sets up the accessories integration services in an Autofac container. It first loads the storage
 * module with this module's IsPerRequest value. It then binds the two daily-use client factories
 * and the listening, shop-floor request, update agent, update and update validation services to
 * their interfaces.
 */
using Autofac;
using Eldatix.TorvaNia.AccessControl.DailyUse.Client;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.Integration.Accessories.Contracts;
using Eldatix.TorvaNia.Integration.Accessories.Infrastructure;
using Eldatix.TorvaNia.Integration.Accessories.Contracts.Services;
using Eldatix.TorvaNia.Stock.DailyUse.Client;

namespace Eldatix.TorvaNia.Integration.Accessories.Services
{
    public class AccessoriesIntegrationServicesModule : Module
    {
        /// <summary>
        /// This is read only inside Load, so it has to be set before the module is registered with
        /// a builder.
        /// </summary>
        public bool IsPerRequest { get; set; }

        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterModule(new StorageModule { IsPerRequest = IsPerRequest });

            // SingleInstance means each type is built once per container and shared by every
            // consumer, so any state it holds lasts as long as the container.
            builder.RegisterType<AccessControlDailyUseClientFactory>().As<IAccessControlDailyUseClientFactory>().SingleInstance();
            builder.RegisterType<StockDailyUseClientFactory>().As<IStockDailyUseClientFactory>().SingleInstance();
            
            builder.RegisterType<ListeningService>().As<IListeningService>().SingleInstance();
            builder.RegisterType<ShopFloorInterfaceRequestService>().As<IShopFloorInterfaceRequestService>().SingleInstance();
            builder.RegisterType<ClientUpdateAgent>().As<IClientUpdateAgent>().SingleInstance();
            builder.RegisterType<UpdateService>().As<IUpdateService>().SingleInstance();
            builder.RegisterType<UpdateValidationService>().As<IUpdateValidationService>().SingleInstance();

            base.Load(builder);
        }
    }
}
