/*
 * Ties EventService to PickEvent. Every call, including bulk create-or-ignore, is inherited and
 * goes to the injected pick event repository.
 */
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Events.Contracts.Services;

namespace Eldatix.TorvaNia.Events.Services
{
    internal class PickEventService : EventService<PickEvent>, IPickEventService
    {
        public PickEventService(IPickEventRepository repository) : base(repository)
        {
        }
    }
}
