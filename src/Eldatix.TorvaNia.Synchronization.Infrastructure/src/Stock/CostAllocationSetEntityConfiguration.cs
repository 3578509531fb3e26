/*
 * Sets up synchronization of CostAllocationSet records. The constructor passes storage, validator
 * and type name to the base configuration, then selects Name and ExternalId.
 */
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class CostAllocationSetEntityConfiguration : SynchronizationEntityConfiguration<CostAllocationSet>
    {
        public CostAllocationSetEntityConfiguration(IDataTransferStorage<CostAllocationSet> service, IEntityValidationService<CostAllocationSet> validator)
            : base(service, validator, typeof(CostAllocationSet).Name)
        {
            this.HasProperty(x => x.Name);
            this.HasProperty(x => x.ExternalId);
        }
    }
}
