using Eldatix.TorvaNia.Events.Contracts.Administration;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;

namespace Eldatix.TorvaNia.Events.Contracts.Services
{
    public interface ISystemEventService : IEventService<SystemEvent>
    {
    }

    public interface IUsageCostEventService : IEventService<UsageCostEvent>
    {
    }

    public interface IWithdrawEventService : IEventService<WithdrawEvent>
    {
    }

    public interface IVendingMachineEventService : IEventService<VendingMachineEvent>
    {
    }

    public interface IStockOptimizationUpdateEventService : IEventService<StockOptimizationUpdateEvent>
    {
    }

}
