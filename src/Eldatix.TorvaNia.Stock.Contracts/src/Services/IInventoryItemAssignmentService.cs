using Eldatix.TorvaNia.Domain.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
    /// <summary>
    /// The items counted in an inventory.
    /// </summary>
    public interface IInventoryItemAssignmentService : IEntityService<InventoryItemAssignment>
    {
    }
}
