/*
 * Sets up synchronization of CostAllocationDefinition records. Storage, validator and the type
 * name go to the base configuration, and six property selectors follow.
 */
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class CostAllocationDefinitionEntityConfiguration : SynchronizationEntityConfiguration<CostAllocationDefinition>
    {
        public CostAllocationDefinitionEntityConfiguration(IDataTransferStorage<CostAllocationDefinition> service, IEntityValidationService<CostAllocationDefinition> validator)
            : base(service, validator, typeof(CostAllocationDefinition).Name)
        {
            this.HasProperty(x => x.Value);
            this.HasProperty(x => x.IsActive);
            this.HasProperty(x => x.CostCarrier);
            // The level link is passed twice, once through its public id and once through its
            // internal id, so both members take part in synchronization.
            this.HasProperty(x => x.LevelId);
            this.HasProperty(x => x.InternalLevelId);
            this.HasProperty(x => x.AllowCustomValue);
        }
    }
}
