/*
 * Specializes EventService for ScrapEvent without overrides, so every operation runs the base
 * logic against the injected scrap event repository.
 */
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Events.Contracts.Services;

namespace Eldatix.TorvaNia.Events.Services
{
    internal class ScrapEventService : EventService<ScrapEvent>, IScrapEventService
    {
        public ScrapEventService(IScrapEventRepository repository) : base(repository)
        {
        }
    }
}
