using Eldatix.TorvaNia.Events.Contracts.Administration;
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Events.Contracts.Services;

namespace Eldatix.TorvaNia.Events.Services
{
    internal class StockOptimizationUpdateEventService : EventService<StockOptimizationUpdateEvent>, IStockOptimizationUpdateEventService
    {
        public StockOptimizationUpdateEventService(IStockOptimizationUpdateEventRepository repository) : base(repository)
        {
        }
    }
}
