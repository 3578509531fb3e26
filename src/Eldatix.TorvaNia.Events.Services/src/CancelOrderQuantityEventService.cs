/*
 * Binds EventService to CancelOrderQuantityEvent without overrides, so every operation, including
 * the bulk create-or-ignore path, uses the base logic and the injected repository.
 */
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Events.Contracts.Services;

namespace Eldatix.TorvaNia.Events.Services
{
    internal class CancelOrderQuantityEventService : EventService<CancelOrderQuantityEvent>, ICancelOrderQuantityEventService
    {
        public CancelOrderQuantityEventService(ICancelOrderQuantityEventRepository repository) : base(repository)
        {
        }
    }
}
