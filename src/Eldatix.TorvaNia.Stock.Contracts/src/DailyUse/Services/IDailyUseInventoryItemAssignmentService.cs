/*
 * Combines the inventory item assignment, entity and read-only service contracts, and adds an Add
 * overload that takes a transaction id with the assignment.
 */
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IDailyUseInventoryItemAssignmentService : IInventoryItemAssignmentService, IEntityService<InventoryItemAssignment>,IReadOnlyService<InventoryItemAssignment>
    {
        void Add(InventoryItemAssignment item, string transactionId);
    }
}
