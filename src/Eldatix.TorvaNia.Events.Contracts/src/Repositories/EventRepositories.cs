using System.Linq;
using Eldatix.TorvaNia.Events.Contracts.Administration;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;

namespace Eldatix.TorvaNia.Events.Contracts.Repositories
{
    /// <summary>
    /// The store of one event type, scoped to the current customer (implemented in the events data part).
    /// </summary>
    public interface IEventRepository<T> where T : Event
    {
        IQueryable<T> Get();

        T Get(string id);

        void Add(T item);

        bool Update(T item, string id);

        bool Delete(string id);
    }

    public interface IPurchasedEventRepository : IEventRepository<PurchasedEvent>
    {
    }

    public interface IStockOptimizationUpdateEventRepository : IEventRepository<StockOptimizationUpdateEvent>
    {
    }

    public interface ICommentEventRepository : IEventRepository<CommentEvent>
    {
    }

    public interface ISystemEventRepository : IEventRepository<SystemEvent>
    {
    }

    public interface IAssemblyCreatedEventRepository : IEventRepository<AssemblyCreatedEvent>
    {
    }

    public interface ICancelOrderQuantityEventRepository : IEventRepository<CancelOrderQuantityEvent>
    {
    }

    public interface IGoodsReceivedEventRepository : IEventRepository<GoodsReceivedEvent>
    {
    }

    public interface IInventoryEventRepository : IEventRepository<InventoryEvent>
    {
    }

    public interface IPickEventRepository : IEventRepository<PickEvent>
    {
    }

    public interface IPickForServiceEventRepository : IEventRepository<PickForServiceEvent>
    {
    }

    public interface IPickForTransferEventRepository : IEventRepository<PickForTransferEvent>
    {
    }

    public interface IPlacementEventRepository : IEventRepository<PlacementEvent>
    {
    }

    public interface IPriceUpdateEventRepository : IEventRepository<PriceUpdateEvent>
    {
    }

    public interface IRecycleEventRepository : IEventRepository<RecycleEvent>
    {
    }

    public interface IRestockEventRepository : IEventRepository<RestockEvent>
    {
    }

    public interface IReturnEventRepository : IEventRepository<ReturnEvent>
    {
    }

    public interface IScrapEventRepository : IEventRepository<ScrapEvent>
    {
    }

    public interface IScrapOrderQuantityEventRepository : IEventRepository<ScrapOrderQuantityEvent>
    {
    }

    public interface IUsageCostEventRepository : IEventRepository<UsageCostEvent>
    {
    }

    public interface IVendingMachineEventRepository : IEventRepository<VendingMachineEvent>
    {
    }

    public interface IWithdrawEventRepository : IEventRepository<WithdrawEvent>
    {
    }

}
