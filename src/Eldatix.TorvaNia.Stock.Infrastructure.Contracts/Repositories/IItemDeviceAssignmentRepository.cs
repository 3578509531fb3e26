using System.Linq;
using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by ItemDeviceAssignmentDailyUseDbRepository, ItemDeviceAssignmentDbRepository.
    /// </summary>
    public interface IItemDeviceAssignmentRepository : IEntityRepository<ItemDeviceAssignment>, IFindSupportRepository<ItemDeviceAssignment>, ICustomerDeletable
    {
        /// <summary>
        /// The assignments, with IsConsignment cleared when the customer does not allow consignment.
        /// </summary>
        new IQueryable<ItemDeviceAssignment> Get();
    }
}
