/*
 * Sets up synchronization of CostAllocationSetAcl records. Unlike the other stock configurations,
 * it extends SynchronizationAclEntityConfiguration. Its constructor adds only the two set
 * identifiers, public and internal.
 */
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class CostAllocationSetAclEntityConfiguration : SynchronizationAclEntityConfiguration<CostAllocationSetAcl>
    {
        public CostAllocationSetAclEntityConfiguration(IDataTransferStorage<CostAllocationSetAcl> service, IEntityValidationService<CostAllocationSetAcl> validator)
            : base(service, validator, typeof(CostAllocationSetAcl).Name)
        {
            this.HasProperty(x => x.SetId);
            this.HasProperty(x => x.SetInternalId);
        }
    }
}
