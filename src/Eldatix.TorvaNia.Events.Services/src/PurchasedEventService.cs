/*
 * Specializes EventService for PurchasedEvent. Nothing is overridden, so every call uses the base
 * logic and the injected purchased event repository.
 */
using Eldatix.TorvaNia.Events.Contracts.Administration;
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Events.Contracts.Services;

namespace Eldatix.TorvaNia.Events.Services
{
    internal class PurchasedEventService : EventService<PurchasedEvent>, IPurchasedEventService
    {
        public PurchasedEventService(IPurchasedEventRepository repository) : base(repository)
        {
        }
    }
}
