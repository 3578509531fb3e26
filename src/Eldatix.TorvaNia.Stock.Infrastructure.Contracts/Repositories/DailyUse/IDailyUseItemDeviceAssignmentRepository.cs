using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse
{
    /// <summary>
    /// Implemented by DailyUseItemDeviceAssignmentDbRepository.
    /// </summary>
    public interface IDailyUseItemDeviceAssignmentRepository : IEntityRepository<DailyUseItemDeviceAssignment>, IFindSupportRepository<DailyUseItemDeviceAssignment>, ICustomerDeletable
    {
        /// <summary>
        /// Takes the id as a string and returns a bool for the caller to check.
        /// </summary>
        bool Undelete(string id);
    }
}
