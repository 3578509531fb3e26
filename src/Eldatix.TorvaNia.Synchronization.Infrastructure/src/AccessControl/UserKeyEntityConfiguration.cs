/*
 * Registers Number, Type and UserId of UserKey with the synchronization base using the injected
 * validator, whereas DailyUseUserKeyConfiguration builds its own.
 */
using Eldatix.TorvaNia.AccessControl;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.AccessControl
{
    public class UserKeyEntityConfiguration : SynchronizationEntityConfiguration<UserKey>
    {
        /// <summary>
        /// Both dependencies pass to the base unchanged.
        /// </summary>
        public UserKeyEntityConfiguration(IDataTransferStorage<UserKey> service, IEntityValidationService<UserKey> validator) : base(service, validator, typeof(UserKey).Name)
        {
            HasProperty(x => x.Number);
            HasProperty(x => x.Type);
            HasProperty(x => x.UserId);
        }
    }
}
