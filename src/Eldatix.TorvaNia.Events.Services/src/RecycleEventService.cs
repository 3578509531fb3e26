/*
 * Binds EventService to RecycleEvent. Its hooks stay empty and all operations, bulk ones included,
 * go to the injected recycle event repository.
 */
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Events.Contracts.Services;

namespace Eldatix.TorvaNia.Events.Services
{
    internal class RecycleEventService : EventService<RecycleEvent>, IRecycleEventService
    {
        public RecycleEventService(IRecycleEventRepository repository) : base(repository)
        {
        }
    }
}
