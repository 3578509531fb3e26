/*
 * Sets up synchronization of CostAllocationLevel records. The storage, validator and type name go
 * to the base configuration, followed by twelve selectors. These cover the level-type and set
 * links, each under both id forms, plus the ordering, flag, type, length and allowed-value
 * members.
 */
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class CostAllocationLevelEntityConfiguration : SynchronizationEntityConfiguration<CostAllocationLevel>
    {
        public CostAllocationLevelEntityConfiguration(IDataTransferStorage<CostAllocationLevel> service, IEntityValidationService<CostAllocationLevel> validator)
            : base(service, validator, typeof(CostAllocationLevel).Name)
        {
            this.HasProperty(x => x.LevelTypeId);
            // For this entity the internal-id members are named LevelTypeInternalId and
            // SetInternalId, with Internal after the link name, unlike the InternalXxxId pattern
            // in other configurations.
            this.HasProperty(x => x.LevelTypeInternalId);
            this.HasProperty(x => x.Order);
            this.HasProperty(x => x.IsPhysical);
            this.HasProperty(x => x.IsRequired);
            this.HasProperty(x => x.IsValidated);
            this.HasProperty(x => x.Type);
            // MinLength and MaxLength are passed as independent selectors; this class sets no rule
            // relating one to the other.
            this.HasProperty(x => x.MinLength);
            this.HasProperty(x => x.MaxLength);
            this.HasProperty(x => x.AllowedValuesInternal);
            this.HasProperty(x => x.SetId);
            this.HasProperty(x => x.SetInternalId);
        }
    }
}
