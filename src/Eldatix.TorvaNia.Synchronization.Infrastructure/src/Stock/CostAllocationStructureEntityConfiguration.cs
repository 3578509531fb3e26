/*
 * Sets up synchronization of CostAllocationStructure records. Storage, validator and type name go
 * to the base configuration. The constructor then passes the AclType, ItemId, Name and SetId
 * selectors, followed by a fixed run of level and definition ids.
 */
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class CostAllocationStructureEntityConfiguration : SynchronizationEntityConfiguration<CostAllocationStructure>
    {
        public CostAllocationStructureEntityConfiguration(IDataTransferStorage<CostAllocationStructure> service, IEntityValidationService<CostAllocationStructure> validator)
            : base(service, validator, typeof(CostAllocationStructure).Name)
        {
            // Only public ids appear here; unlike most neighbouring configurations, no
            // Internal-prefixed links are selected for this entity.
            this.HasProperty(x => x.AclType);
            this.HasProperty(x => x.ItemId);
            this.HasProperty(x => x.Name);
            this.HasProperty(x => x.SetId);
            // Level and definition ids come in eight numbered pairs, 0 to 7, each level selector
            // followed by its definition. Adding a ninth pair needs matching Level8Id and
            // Definition8Id members on CostAllocationStructure before the lambdas can compile.
            this.HasProperty(x => x.Level0Id);
            this.HasProperty(x => x.Definition0Id);
            this.HasProperty(x => x.Level1Id);
            this.HasProperty(x => x.Definition1Id);
            this.HasProperty(x => x.Level2Id);
            this.HasProperty(x => x.Definition2Id);
            this.HasProperty(x => x.Level3Id);
            this.HasProperty(x => x.Definition3Id);
            this.HasProperty(x => x.Level4Id);
            this.HasProperty(x => x.Definition4Id);
            this.HasProperty(x => x.Level5Id);
            this.HasProperty(x => x.Definition5Id);
            this.HasProperty(x => x.Level6Id);
            this.HasProperty(x => x.Definition6Id);
            this.HasProperty(x => x.Level7Id);
            this.HasProperty(x => x.Definition7Id);
        }
    }
}
