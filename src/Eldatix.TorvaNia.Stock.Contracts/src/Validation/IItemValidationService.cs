using Eldatix.TorvaNia.Domain.Services.Validation;

namespace Eldatix.TorvaNia.Stock.Contracts.Validation
{
    /// <summary>
    /// Validates the items before they are read, added, updated or deleted.
    /// </summary>
    public interface IItemValidationService : IEntityValidationService<Item>, IManyEntitiesValidationService<Item>
    {
    }
}
