using Eldatix.TorvaNia.Domain.Services.Validation;

namespace Eldatix.TorvaNia.Stock.Contracts.Validation
{
    /// <summary>
    /// Validates the cost-allocation instances before they are read, added, updated or deleted.
    /// </summary>
    public interface ICostAllocationInstanceValidationService : IEntityValidationService<CostAllocationInstance>
    {
    }
}
