/*
 * Sets up synchronization of CostAllocationInstance records. The constructor passes the base
 * configuration the storage, the validator and the type name. It then lists the parent and
 * definition links, each by public and internal id.
 */
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class CostAllocationInstanceEntityConfiguration : SynchronizationEntityConfiguration<CostAllocationInstance>
    {
        public CostAllocationInstanceEntityConfiguration(IDataTransferStorage<CostAllocationInstance> service, IEntityValidationService<CostAllocationInstance> validator)
            : base(service, validator, typeof(CostAllocationInstance).Name)
        {
            this.HasProperty(x => x.ParentId);
            this.HasProperty(x => x.InternalParentId);
            this.HasProperty(x => x.DefinitionId);
            // InternalDefintionId keeps the member's own spelling; the lambda must name the
            // property exactly as the entity declares it, or the code won't compile.
            this.HasProperty(x => x.InternalDefintionId);
        }
    }
}
