/*
 * Specializes EventService for GoodsReceivedEvent. Nothing is overridden, so reads, writes,
 * deletes and bulk create-or-ignore all go to the injected repository.
 */
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Events.Contracts.Services;

namespace Eldatix.TorvaNia.Events.Services
{
    internal class GoodsReceivedEventService : EventService<GoodsReceivedEvent>, IGoodsReceivedEventService
    {
        public GoodsReceivedEventService(IGoodsReceivedEventRepository repository) : base(repository)
        {
        }
    }
}
