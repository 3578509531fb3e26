/*
 * Specializes the generic event service for AssemblyCreatedEvent. It overrides nothing, so every
 * read, write and bulk create-or-ignore call runs the EventService logic against the injected
 * repository.
 */
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Events.Contracts.Services;

namespace Eldatix.TorvaNia.Events.Services
{
    public class AssemblyCreatedEventService : EventService<AssemblyCreatedEvent>, IAssemblyCreatedEventService
    {
        public AssemblyCreatedEventService(IAssemblyCreatedEventRepository repository) : base(repository)
        {
        }
    }
}
