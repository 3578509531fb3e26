using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    /// <summary>
    /// A configuration class for the SerializedItemDocument entity. The purpose of this class is to allow filtration
    /// and parsing of data based on its version number and name.
    /// </summary>
    public class SerializedItemDocumentEntityConfiguration : SynchronizationEntityConfiguration<SerializedItemDocument>
    {
        /// <inheritdoc />
        public SerializedItemDocumentEntityConfiguration(IDataTransferStorage<SerializedItemDocument> service,
            IEntityValidationService<SerializedItemDocument> validator)
            : base(service, validator, typeof(SerializedItemDocument).Name)
        {
            // Records here go through the injected validator rather than an empty one. A document
            // is tied to its instance by both SerializedItemInstanceId and
            // SerializedItemInstanceInternalId.
            this.HasProperty(x => x.Name);
            this.HasProperty(x => x.Path);
            this.HasProperty(x => x.SerializedItemInstanceId);
            this.HasProperty(x => x.SerializedItemInstanceInternalId);
        }
    }
}
