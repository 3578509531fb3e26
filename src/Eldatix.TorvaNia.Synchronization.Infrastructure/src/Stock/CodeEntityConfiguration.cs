/*
 * Sets up synchronization of CodeEntity records. Storage, validator and type name go to the base
 * configuration, and four selectors then pass Code, CodeType, EntityId and EntityType.
 * DailyUseCodeEntityConfiguration lists the same four members for its own entity type.
 */
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class CodeEntityConfiguration : SynchronizationEntityConfiguration<CodeEntity>
    {
        public CodeEntityConfiguration(IDataTransferStorage<CodeEntity> service, IEntityValidationService<CodeEntity> validator)
            : base(service, validator, typeof(CodeEntity).Name)
        {
            this.HasProperty(x => x.Code);
            this.HasProperty(x => x.CodeType);
            this.HasProperty(x => x.EntityId);
            this.HasProperty(x => x.EntityType);
        }
    }
}
