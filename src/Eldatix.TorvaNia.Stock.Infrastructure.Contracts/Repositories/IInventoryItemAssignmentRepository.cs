using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by InventoryItemAssignmentDbRepository.
    /// </summary>
    public interface IInventoryItemAssignmentRepository : IEntityRepository<InventoryItemAssignment>, IFindSupportRepository<InventoryItemAssignment>, ICustomerDeletable
    {
    }
}
