using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    /// <summary>
    /// A configuration class for the SerializedItemInstanceComment entity. The purpose of this class is to allow filtration
    /// and parsing of data based on its version number and name.
    /// </summary>
    public sealed class SerializedItemInstanceCommentEntityConfiguration :
        SynchronizationEntityConfiguration<SerializedItemInstanceComment>
    {
        /// <inheritdoc />
        public SerializedItemInstanceCommentEntityConfiguration(IDataTransferStorage<SerializedItemInstanceComment> service,
            IEntityValidationService<SerializedItemInstanceComment> validator)
            : base(service, validator, typeof(SerializedItemInstanceComment).Name)
        {
            // Records go through the injected validator. The comment points at its instance only
            // through EntityId and EntityInternalId, and none of these fields has a version gate.
            this.HasProperty(x => x.Timestamp);
            this.HasProperty(x => x.UserName);
            this.HasProperty(x => x.Text);
            this.HasProperty(x => x.EntityId);
            this.HasProperty(x => x.EntityInternalId);
        }
    }
}
