/*
 * Binds EventService to PickForTransferEvent. Every method is inherited unchanged, so all calls
 * reach the injected pick-for-transfer event repository.
 */
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Events.Contracts.Services;

namespace Eldatix.TorvaNia.Events.Services
{
    internal class PickForTransferEventService : EventService<PickForTransferEvent>, IPickForTransferEventService
    {
        public PickForTransferEventService(IPickForTransferEventRepository repository) : base(repository)
        {
        }
    }
}
