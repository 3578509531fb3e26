/*
 * Sets up synchronization of AssemblyItemRelation records. The constructor hands the storage, the
 * validator and the entity's type name to the base configuration. It then passes seven property
 * selectors, which cover the record id, both the public and internal ids of the assembly and of
 * the item, and the quantity and position.
 */
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class AssemblyItemRelationEntityConfiguration : SynchronizationEntityConfiguration<AssemblyItemRelation>
    {
        public AssemblyItemRelationEntityConfiguration(IDataTransferStorage<AssemblyItemRelation> service, IEntityValidationService<AssemblyItemRelation> validator)
            : base(service, validator, typeof(AssemblyItemRelation).Name)
        {
            this.HasProperty(x => x.Id);
            this.HasProperty(x => x.AssemblyId);
            this.HasProperty(x => x.InternalAssemblyId);
            this.HasProperty(x => x.AssemblyItemId);
            this.HasProperty(x => x.InternalAssemblyItemId);
            this.HasProperty(x => x.Quantity);
            this.HasProperty(x => x.Position);
        }
    }
}
