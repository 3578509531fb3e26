/*
 * Ties EventService to PriceUpdateEvent without overrides, so every operation, including bulk
 * create-or-ignore, runs against the injected price update repository.
 */
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Events.Contracts.Services;

namespace Eldatix.TorvaNia.Events.Services
{
    internal class PriceUpdateEventService : EventService<PriceUpdateEvent>, IPriceUpdateEventService
    {
        public PriceUpdateEventService(IPriceUpdateEventRepository repository) : base(repository)
        {
        }
    }
}
