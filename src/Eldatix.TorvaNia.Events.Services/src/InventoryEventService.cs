/*
 * Binds EventService to InventoryEvent without overrides, so all operations, hooks included,
 * behave as in the base class against the given repository.
 */
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Events.Contracts.Services;

namespace Eldatix.TorvaNia.Events.Services
{
    internal class InventoryEventService : EventService<InventoryEvent>, IInventoryEventService
    {
        public InventoryEventService(IInventoryEventRepository repository) : base(repository)
        {
        }
    }
}
