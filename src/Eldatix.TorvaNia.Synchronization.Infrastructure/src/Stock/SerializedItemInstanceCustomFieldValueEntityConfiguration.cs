using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    /// <summary>
    /// A configuration class for the SerializedItemInstanceCustomFieldValue entity. The purpose of this class is to allow filtration
    /// and parsing of data based on its version number and name.
    /// </summary>
    public class SerializedItemInstanceCustomFieldValueEntityConfiguration : SynchronizationEntityConfiguration<SerializedItemInstanceCustomFieldValue>
    {
        /// <inheritdoc />
        public SerializedItemInstanceCustomFieldValueEntityConfiguration(IDataTransferStorage<SerializedItemInstanceCustomFieldValue> service,
            IEntityValidationService<SerializedItemInstanceCustomFieldValue> validator)
            : base(service, validator, typeof(SerializedItemInstanceCustomFieldValue).Name)
        {
            // Records go through the injected validator. Each value references its instance and
            // its custom field each by both an Id and an InternalId, and no field here is version
            // gated.
            this.HasProperty(x => x.SerializedItemInstanceId);
            this.HasProperty(x => x.SerializedItemInstanceInternalId);
            this.HasProperty(x => x.CustomFieldId);
            this.HasProperty(x => x.CustomFieldInternalId);
            this.HasProperty(x => x.Value);
        }
    }
}
