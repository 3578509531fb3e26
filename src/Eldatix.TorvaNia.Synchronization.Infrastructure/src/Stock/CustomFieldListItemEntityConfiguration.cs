/*
 * Sets up synchronization of CustomFieldListItem records. The base configuration receives the
 * storage, the validator and the type name.
 */
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class CustomFieldListItemEntityConfiguration : SynchronizationEntityConfiguration<CustomFieldListItem>
    {
        public CustomFieldListItemEntityConfiguration(IDataTransferStorage<CustomFieldListItem> service, IEntityValidationService<CustomFieldListItem> validator)
            : base(service, validator, typeof(CustomFieldListItem).Name)
        {
            this.HasProperty(x => x.Name);
            // The owning custom field is passed twice, by public id and by internal id.
            this.HasProperty(x => x.CustomFieldId);
            this.HasProperty(x => x.CustomFieldInternalId);
        }
    }
}
