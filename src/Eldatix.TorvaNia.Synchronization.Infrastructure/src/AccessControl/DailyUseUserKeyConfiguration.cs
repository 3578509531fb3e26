/*
 * Registers the Number, Type and UserId properties of DailyUseUserKey for synchronization through
 * the shared base configuration. These are the same three properties that
 * UserKeyEntityConfiguration registers.
 */
using Eldatix.TorvaNia.AccessControl.DailyUse;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.AccessControl
{
    public class DailyUseUserKeyConfiguration : SynchronizationEntityConfiguration<DailyUseUserKey>
    {
        /// <summary>
        /// Only the storage is injected; the validator is always a new EmptyValidationService built
        /// here.
        /// </summary>
        public DailyUseUserKeyConfiguration(IDataTransferStorage<DailyUseUserKey> service) :
            base(service, new EmptyValidationService<DailyUseUserKey>(), typeof(DailyUseUserKey).Name)
        {
            HasProperty(x => x.Number);
            HasProperty(x => x.Type);
            HasProperty(x => x.UserId);
        }
    }
}
