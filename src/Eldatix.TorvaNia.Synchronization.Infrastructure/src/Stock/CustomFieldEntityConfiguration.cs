/*
 * Sets up synchronization of CustomField records. The constructor hands storage, validator and
 * type name to the base configuration, then selects Name, Entity, Type and IsMandatory.
 */
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class CustomFieldEntityConfiguration : SynchronizationEntityConfiguration<CustomField>
    {
        public CustomFieldEntityConfiguration(IDataTransferStorage<CustomField> service, IEntityValidationService<CustomField> validator)
            : base(service, validator, typeof(CustomField).Name)
        {
            this.HasProperty(x => x.Name);
            this.HasProperty(x => x.Entity);
            this.HasProperty(x => x.Type);
            this.HasProperty(x => x.IsMandatory);
        }
    }
}
