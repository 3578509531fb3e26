using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface IAdministrationItemDeviceAssignmentService : IItemDeviceAssignmentService,
        IDailyUseEntityHandlingService<DailyUseItemDeviceAssignment>
    {
        bool Undelete(ItemDeviceAssignment deviceAssignment);
    }
}
