using Eldatix.TorvaNia.Domain.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
    /// <summary>
    /// The assignments of items to devices.
    /// </summary>
    public interface IItemDeviceAssignmentService : IEntityService<ItemDeviceAssignment>, IManyEntitiesService<ItemDeviceAssignment>
    {
    }
}
