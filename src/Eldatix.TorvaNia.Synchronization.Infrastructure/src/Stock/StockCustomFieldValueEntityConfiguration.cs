/*
 * Registers stock custom field values for synchronization. Each value links a stock and a custom
 * field, each named by an Id and an InternalId, and carries the Value itself.
 */
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class StockCustomFieldValueEntityConfiguration : SynchronizationEntityConfiguration<StockCustomFieldValue>
    {
        public StockCustomFieldValueEntityConfiguration(Domain.Services.Contracts.IDataTransferStorage<StockCustomFieldValue> service, IEntityValidationService<StockCustomFieldValue> validator)
            : base(service, validator, typeof(StockCustomFieldValue).Name)
        {
            HasProperty(x => x.StockId);
            HasProperty(x => x.StockInternalId);
            HasProperty(x => x.CustomFieldId);
            HasProperty(x => x.CustomFieldInternalId);
            HasProperty(x => x.Value);
        }
    }
}
