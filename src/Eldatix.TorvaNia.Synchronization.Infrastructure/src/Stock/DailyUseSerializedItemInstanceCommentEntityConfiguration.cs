/*
 * Lists the four DailyUseSerializedItemInstanceComment members that take part in synchronization:
 * UserName, Timestamp, Text and EntityId.
 */
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    /// <summary>
    /// Unlike the other configurations here, this class is sealed, so it cannot be subclassed.
    /// </summary>
    public sealed class DailyUseSerializedItemInstanceCommentEntityConfiguration : SynchronizationEntityConfiguration<DailyUseSerializedItemInstanceComment>
    {
        /// <summary>
        /// The base name passed is "DailyUseSerializedItemInstanceComment", and validation uses a
        /// new EmptyValidationService.
        /// </summary>
        public DailyUseSerializedItemInstanceCommentEntityConfiguration(IDataTransferStorage<DailyUseSerializedItemInstanceComment> service)
            : base(service, new EmptyValidationService<DailyUseSerializedItemInstanceComment>(), typeof(DailyUseSerializedItemInstanceComment).Name)
        {
            HasProperty(x => x.UserName);
            HasProperty(x => x.Timestamp);
            HasProperty(x => x.Text);
            HasProperty(x => x.EntityId);
        }
    }
}
