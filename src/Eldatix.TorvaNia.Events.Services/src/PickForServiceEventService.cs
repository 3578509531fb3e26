/*
 * Specializes EventService for PickForServiceEvent with no overrides, so its hooks do nothing and
 * every operation uses the injected repository.
 */
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Events.Contracts.Services;

namespace Eldatix.TorvaNia.Events.Services
{
    internal class PickForServiceEventService : EventService<PickForServiceEvent>, IPickForServiceEventService
    {
        public PickForServiceEventService(IPickForServiceEventRepository repository) : base(repository)
        {
        }
    }
}
