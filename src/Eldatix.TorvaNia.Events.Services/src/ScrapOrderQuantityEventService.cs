/*
 * Binds EventService to ScrapOrderQuantityEvent. Nothing is overridden, so all reads, writes and
 * bulk create-or-ignore calls use the injected repository.
 */
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Events.Contracts.Services;

namespace Eldatix.TorvaNia.Events.Services
{
    internal class ScrapOrderQuantityEventService : EventService<ScrapOrderQuantityEvent>, IScrapOrderQuantityEventService
    {
        public ScrapOrderQuantityEventService(IScrapOrderQuantityEventRepository repository) : base(repository)
        {
        }
    }
}
