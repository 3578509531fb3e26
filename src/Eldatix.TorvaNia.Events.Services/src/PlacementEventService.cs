/*
 * Specializes EventService for PlacementEvent. With no overrides, reads, writes, deletes and bulk
 * create-or-ignore use the base logic and repository.
 */
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Events.Contracts.Services;

namespace Eldatix.TorvaNia.Events.Services
{
    internal class PlacementEventService : EventService<PlacementEvent>, IPlacementEventService
    {
        public PlacementEventService(IPlacementEventRepository repository) : base(repository)
        {
        }
    }
}
