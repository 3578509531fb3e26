/*
 * Autofac module that registers one repository per event type in the container. Every registration
 * in Load follows the same chain. The repository is exposed as its specific interface, as the
 * EventDbRepository base class closed over its event type, and as IEventDbRepository of that type.
 * Each registration is then passed through AsCustomerDeletable and AddScope. The module's one
 * piece of state, IsPerRequest, is read by each AddScope call when Load runs. Any set of event
 * types is therefore all registered with the same lifetime choice.
 */
using Autofac;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.Administration;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Infrastructure.Autofac;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Events
{
    public class DailyUseEventRepositoriesModule : Module
    {
        /// <summary>
        /// Read only inside Load, so it must be set before the module is loaded into the builder.
        /// Changing it afterwards does not affect registrations already made.
        /// </summary>
        public bool IsPerRequest { get; set; }

        /// <summary>
        /// Adds the registrations to the builder in the order written. Adding a new event
        /// repository means copying the same five-step chain so it gets the same services and scope
        /// handling as the rest.
        /// </summary>
        protected override void Load(ContainerBuilder builder)
        {
            // Runs the Autofac Module base implementation before adding this module's
            // registrations.
            base.Load(builder);

            // One component answers three service types. A consumer asking for the specific
            // interface, the base class or the generic interface gets this same registration.
            // Autofac checks at container build that the concrete type is assignable to every
            // listed service. If the repository stops deriving from EventDbRepository<PickEvent>
            // or implementing either interface, the build fails.
            builder.RegisterType<PickEventDbRepository>().As<IPickEventRepository>()
                .As<EventDbRepository<PickEvent>>()
                .As<IEventDbRepository<PickEvent>>()
                .AsCustomerDeletable()
                .AddScope(IsPerRequest);

            builder.RegisterType<ReturnEventDbRepository>().As<IReturnEventRepository>()
                .As<EventDbRepository<ReturnEvent>>()
                .As<IEventDbRepository<ReturnEvent>>()
                .AsCustomerDeletable()
                .AddScope(IsPerRequest);

            builder.RegisterType<InventoryEventDbRepository>().As<IInventoryEventRepository>()
                .As<EventDbRepository<InventoryEvent>>()
                .As<IEventDbRepository<InventoryEvent>>()
                .AsCustomerDeletable()
                .AddScope(IsPerRequest);

            // Same chain as above. Only the indentation differs, which has no effect on the
            // registration.
            builder.RegisterType<WithdrawEventDbRepository>().As<IWithdrawEventRepository>()
               .As<EventDbRepository<WithdrawEvent>>()
               .As<IEventDbRepository<WithdrawEvent>>()
               .AsCustomerDeletable()
               .AddScope(IsPerRequest);

            builder.RegisterType<PickForTransferEventDbRepository>().As<IPickForTransferEventRepository>()
                .As<EventDbRepository<PickForTransferEvent>>()
                .As<IEventDbRepository<PickForTransferEvent>>()
                .AsCustomerDeletable()
                .AddScope(IsPerRequest);

            builder.RegisterType<PickForServiceEventDbRepository>().As<IPickForServiceEventRepository>()
                .As<EventDbRepository<PickForServiceEvent>>()
                .As<IEventDbRepository<PickForServiceEvent>>()
                .AsCustomerDeletable()
                .AddScope(IsPerRequest);

            builder.RegisterType<RestockEventDbRepository>().As<IRestockEventRepository>()
                .As<EventDbRepository<RestockEvent>>()
                .As<IEventDbRepository<RestockEvent>>()
                .AsCustomerDeletable()
                .AddScope(IsPerRequest);

            builder.RegisterType<UsageCostEventDbRepository>().As<IUsageCostEventRepository>()
                .As<EventDbRepository<UsageCostEvent>>()
                .As<IEventDbRepository<UsageCostEvent>>()
                .AsCustomerDeletable()
                .AddScope(IsPerRequest);

            builder.RegisterType<ScrapEventDbRepository>().As<IScrapEventRepository>()
                 .As<EventDbRepository<ScrapEvent>>()
                 .As<IEventDbRepository<ScrapEvent>>()
                 .AsCustomerDeletable()
                 .AddScope(IsPerRequest);

            // By Autofac's default, if another module also registers ISystemEventRepository or the
            // generic services for SystemEvent, the registration made last is the one resolved.
            builder.RegisterType<SystemEventDbRepository>().As<ISystemEventRepository>()
                 .As<EventDbRepository<SystemEvent>>()
                 .As<IEventDbRepository<SystemEvent>>()
                 .AsCustomerDeletable()
                 .AddScope(IsPerRequest);

            builder.RegisterType<VendingMachineEventDbRepository>().As<IVendingMachineEventRepository>()
               .As<EventDbRepository<VendingMachineEvent>>()
               .As<IEventDbRepository<VendingMachineEvent>>()
               .AsCustomerDeletable()
               .AddScope(IsPerRequest);

            builder.RegisterType<RecycleEventDbRepository>().As<IRecycleEventRepository>()
              .As<EventDbRepository<RecycleEvent>>()
              .As<IEventDbRepository<RecycleEvent>>()
              .AsCustomerDeletable()
              .AddScope(IsPerRequest);

            // CommentEvent comes from the Events.Contracts namespace rather than the DailyUse one,
            // which is why that namespace is imported here.
            builder.RegisterType<CommentEventDbRepository>().As<ICommentEventRepository>()
              .As<EventDbRepository<CommentEvent>>()
              .As<IEventDbRepository<CommentEvent>>()
              .AsCustomerDeletable()
              .AddScope(IsPerRequest);

            builder.RegisterType<GoodsReceivedEventDbRepository>().As<IGoodsReceivedEventRepository>()
              .As<EventDbRepository<GoodsReceivedEvent>>()
              .As<IEventDbRepository<GoodsReceivedEvent>>()
              .AsCustomerDeletable()
              .AddScope(IsPerRequest);

            builder.RegisterType<CancelOrderQuantityEventDbRepository>().As<ICancelOrderQuantityEventRepository>()
              .As<EventDbRepository<CancelOrderQuantityEvent>>()
              .As<IEventDbRepository<CancelOrderQuantityEvent>>()
              .AsCustomerDeletable()
              .AddScope(IsPerRequest);

            builder.RegisterType<ScrapOrderQuantityEventDbRepository>().As<IScrapOrderQuantityEventRepository>()
              .As<EventDbRepository<ScrapOrderQuantityEvent>>()
              .As<IEventDbRepository<ScrapOrderQuantityEvent>>()
              .AsCustomerDeletable()
              .AddScope(IsPerRequest);

            // Exposes the repository shown for AssemblyCreatedEvent, which derives from
            // EventDbRepository<AssemblyCreatedEvent> and implements
            // IAssemblyCreatedEventRepository. It therefore satisfies all three service types
            // listed.
            builder.RegisterType<AssemblyCreatedEventDbRepository>().As<IAssemblyCreatedEventRepository>()
             .As<EventDbRepository<AssemblyCreatedEvent>>()
             .As<IEventDbRepository<AssemblyCreatedEvent>>()
             .AsCustomerDeletable()
             .AddScope(IsPerRequest);

            builder.RegisterType<PlacementEventDbRepository>().As<IPlacementEventRepository>()
              .As<EventDbRepository<PlacementEvent>>()
              .As<IEventDbRepository<PlacementEvent>>()
              .AsCustomerDeletable()
              .AddScope(IsPerRequest);

            //-- Administration
            builder.RegisterType<PurchasedEventDbRepository>().As<IPurchasedEventRepository>()
                .As<EventDbRepository<PurchasedEvent>>()
                .As<IEventDbRepository<PurchasedEvent>>()
                .AsCustomerDeletable()
                .AddScope(IsPerRequest);
        }
    }
}
