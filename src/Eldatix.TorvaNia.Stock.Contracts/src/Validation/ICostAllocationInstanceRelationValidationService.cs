using Eldatix.TorvaNia.Domain.Services.Validation;

namespace Eldatix.TorvaNia.Stock.Contracts.Validation
{
    /// <summary>
    /// Validates the relations of a cost-allocation instance (its users, its user groups).
    /// </summary>
    public interface ICostAllocationInstanceRelationValidationService<T> : IEntityValidationService<T>
    {
    }
}
