using Eldatix.TorvaNia.Events.Contracts.Administration;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;

namespace Eldatix.TorvaNia.Events.Contracts.Services
{
    public interface IAssemblyCreatedEventService : IEventService<AssemblyCreatedEvent>
    {
    }

    public interface ICancelOrderQuantityEventService : IEventService<CancelOrderQuantityEvent>
    {
    }

    public interface ICommentEventService : IEventService<CommentEvent>
    {
    }

    public interface IGoodsReceivedEventService : IEventService<GoodsReceivedEvent>
    {
    }

    public interface IInventoryEventService : IEventService<InventoryEvent>
    {
    }

    public interface IPickEventService : IEventService<PickEvent>
    {
    }

    public interface IPickForServiceEventService : IEventService<PickForServiceEvent>
    {
    }

    public interface IPickForTransferEventService : IEventService<PickForTransferEvent>
    {
    }

    public interface IPlacementEventService : IEventService<PlacementEvent>
    {
    }

    public interface IPriceUpdateEventService : IEventService<PriceUpdateEvent>
    {
    }

    public interface IPurchasedEventService : IEventService<PurchasedEvent>
    {
    }

    public interface IRecycleEventService : IEventService<RecycleEvent>
    {
    }

    public interface IRestockEventService : IEventService<RestockEvent>
    {
    }

    public interface IReturnEventService : IEventService<ReturnEvent>
    {
    }

    public interface IScrapEventService : IEventService<ScrapEvent>
    {
    }

    public interface IScrapOrderQuantityEventService : IEventService<ScrapOrderQuantityEvent>
    {
    }

}
