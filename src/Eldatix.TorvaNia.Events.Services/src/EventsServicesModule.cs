/*
 * Autofac module that maps 18 service types to their interfaces and passes the IsPerRequest flag
 * to AddScope for each. The pick, return, scrap and recycle event services are registered by
 * DailyEventsServicesModule instead, so both modules must be loaded to resolve all the event
 * services of this namespace.
 */
using Autofac;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Tracking;
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.Infrastructure.Autofac;

namespace Eldatix.TorvaNia.Events.Services
{
    public class EventsServicesModule : Module
    {
        /// <summary>
        /// Read only while Load runs, so it must be set before the module is loaded. One value
        /// applies to all 18 registrations.
        /// </summary>
        public bool IsPerRequest { get; set; }

        protected override void Load(ContainerBuilder builder)
        {
            // Every line follows one pattern: the concrete class, As its interface, then AddScope
            // with the flag. A new service needs a line in the same form to share the scope
            // setting.
            builder.RegisterType<InventoryEventService>().As<IInventoryEventService>().AddScope(IsPerRequest);
            builder.RegisterType<WithdrawEventService>().As<IWithdrawEventService>().AddScope(IsPerRequest);
            builder.RegisterType<PickForTransferEventService>().As<IPickForTransferEventService>().AddScope(IsPerRequest);
            builder.RegisterType<PickForServiceEventService>().As<IPickForServiceEventService>().AddScope(IsPerRequest);
            builder.RegisterType<RestockEventService>().As<IRestockEventService>().AddScope(IsPerRequest);
            builder.RegisterType<UsageCostEventService>().As<IUsageCostEventService>().AddScope(IsPerRequest);
            builder.RegisterType<VendingMachineEventService>().As<IVendingMachineEventService>().AddScope(IsPerRequest);
            builder.RegisterType<CommentEventService>().As<ICommentEventService>().AddScope(IsPerRequest);
            builder.RegisterType<GoodsReceivedEventService>().As<IGoodsReceivedEventService>().AddScope(IsPerRequest);
            builder.RegisterType<CancelOrderQuantityEventService>().As<ICancelOrderQuantityEventService>().AddScope(IsPerRequest);
            builder.RegisterType<ScrapOrderQuantityEventService>().As<IScrapOrderQuantityEventService>().AddScope(IsPerRequest);
            builder.RegisterType<AssemblyCreatedEventService>().As<IAssemblyCreatedEventService>().AddScope(IsPerRequest);
            builder.RegisterType<PlacementEventService>().As<IPlacementEventService>().AddScope(IsPerRequest);
            builder.RegisterType<PurchasedEventService>().As<IPurchasedEventService>().AddScope(IsPerRequest);
            builder.RegisterType<SystemEventService>().As<ISystemEventService>().AddScope(IsPerRequest);
            builder.RegisterType<PriceUpdateEventService>().As<IPriceUpdateEventService>().AddScope(IsPerRequest);
            builder.RegisterType<StockOptimizationUpdateEventService>().As<IStockOptimizationUpdateEventService>().AddScope(IsPerRequest);
            builder.RegisterType<ChangeTrackingEntryService>().As<IChangeTrackingEntryService>().AddScope(IsPerRequest);
        }
    }
}
