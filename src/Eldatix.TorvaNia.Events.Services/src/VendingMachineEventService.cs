using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Events.Contracts.Services;

namespace Eldatix.TorvaNia.Events.Services
{
    internal class VendingMachineEventService : EventService<VendingMachineEvent>, IVendingMachineEventService
    {
        public VendingMachineEventService(IVendingMachineEventRepository repository) : base(repository)
        {
        }
    }
}
