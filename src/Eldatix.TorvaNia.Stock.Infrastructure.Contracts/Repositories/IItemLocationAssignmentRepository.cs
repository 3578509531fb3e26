using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by ItemLocationAssignmentDbRepository.
    /// </summary>
    public interface IItemLocationAssignmentRepository : IEntityRepository<ItemLocationAssignment>, IFindSupportRepository<ItemLocationAssignment>, ICustomerDeletable
    {
    }
}
