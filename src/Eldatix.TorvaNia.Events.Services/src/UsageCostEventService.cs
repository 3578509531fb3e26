using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Events.Contracts.Services;

namespace Eldatix.TorvaNia.Events.Services
{
    internal class UsageCostEventService : EventService<UsageCostEvent>, IUsageCostEventService
    {
        public UsageCostEventService(IUsageCostEventRepository repository) : base(repository)
        {
        }
    }
}
