using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse
{
    /// <summary>
    /// Implemented by DailyUseItemLocationAssignmentRepository.
    /// </summary>
    public interface IDailyUseItemLocationAssignmentRepository : IEntityRepository<DailyUseItemLocationAssignment>, IFindSupportRepository<DailyUseItemLocationAssignment>, ICustomerDeletable
    {
        /// <summary>
        /// Takes the id as a string and returns a bool for the caller to check.
        /// </summary>
        bool Undelete(string id);
    }
}
