/*
 * Specializes EventService for RestockEvent with no overrides, so reads, writes, deletes and bulk
 * create-or-ignore all reach the injected repository.
 */
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Events.Contracts.Services;

namespace Eldatix.TorvaNia.Events.Services
{
    internal class RestockEventService : EventService<RestockEvent>, IRestockEventService
    {
        public RestockEventService(IRestockEventRepository repository) : base(repository)
        {
        }
    }
}
