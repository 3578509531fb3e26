using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Events.Contracts.Services;

namespace Eldatix.TorvaNia.Events.Services
{
    internal class SystemEventService : EventService<SystemEvent>, ISystemEventService
    {
        public SystemEventService(ISystemEventRepository repository) : base(repository)
        {
        }
    }
}
