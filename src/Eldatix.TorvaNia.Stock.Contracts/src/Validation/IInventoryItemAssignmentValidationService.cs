using Eldatix.TorvaNia.Domain.Services.Validation;

namespace Eldatix.TorvaNia.Stock.Contracts.Validation
{
    public interface IInventoryItemAssignmentValidationService : IEntityValidationService<InventoryItemAssignment>
    {
    }
}
