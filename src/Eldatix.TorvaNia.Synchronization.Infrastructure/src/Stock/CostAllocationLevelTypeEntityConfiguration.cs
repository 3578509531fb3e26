/*
 * Sets up synchronization of CostAllocationLevelType records. The base configuration receives the
 * storage, the validator and the type name, and the constructor then passes only the Name and
 * IsFixed selectors.
 */
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class CostAllocationLevelTypeEntityConfiguration : SynchronizationEntityConfiguration<CostAllocationLevelType>
    {
        public CostAllocationLevelTypeEntityConfiguration(IDataTransferStorage<CostAllocationLevelType> service, IEntityValidationService<CostAllocationLevelType> validator)
            : base(service, validator, typeof(CostAllocationLevelType).Name)
        {
            this.HasProperty(x => x.Name);
            this.HasProperty(x => x.IsFixed);
        }
    }
}
