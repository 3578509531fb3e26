/*
 * Sets up synchronization of DailyUseCodeEntity records from the Stock.DailyUse namespace,
 * selecting the same four members as CodeEntityConfiguration.
 */
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class DailyUseCodeEntityConfiguration : SynchronizationEntityConfiguration<DailyUseCodeEntity>
    {
        /// <summary>
        /// The constructor takes no validator: a new EmptyValidationService is built for each
        /// instance, so callers supply only the storage.
        /// </summary>
        public DailyUseCodeEntityConfiguration(IDataTransferStorage<DailyUseCodeEntity> service)
            : base(service, new EmptyValidationService<DailyUseCodeEntity>(), typeof(DailyUseCodeEntity).Name)
        {
            this.HasProperty(x => x.Code);
            this.HasProperty(x => x.CodeType);
            this.HasProperty(x => x.EntityId);
            this.HasProperty(x => x.EntityType);
        }
    }
}
