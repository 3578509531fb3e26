/*
 * Registers the ItemCustomFieldValue members that synchronize: the item link and the custom field
 * link, each by id and internal id, plus the stored value. Storage, validator and the name
 * "ItemCustomFieldValue" go to the SynchronizationEntityConfiguration base before any property is
 * added.
 */
using System;
using System.Linq.Expressions;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class ItemCustomFieldValueEntityConfiguration : SynchronizationEntityConfiguration<ItemCustomFieldValue>
    {
        public ItemCustomFieldValueEntityConfiguration(IDataTransferStorage<ItemCustomFieldValue> service, IEntityValidationService<ItemCustomFieldValue> validator)
            : base(service, validator, typeof(ItemCustomFieldValue).Name)
        {
            HasProperty((Expression<Func<ItemCustomFieldValue, object>>)((customFieldValue) => customFieldValue.ItemId));
            HasProperty((Expression<Func<ItemCustomFieldValue, object>>)((customFieldValue) => customFieldValue.ItemInternalId));
            HasProperty((Expression<Func<ItemCustomFieldValue, object>>)((customFieldValue) => customFieldValue.CustomFieldId));
            HasProperty((Expression<Func<ItemCustomFieldValue, object>>)((customFieldValue) => customFieldValue.CustomFieldInternalId));
            // The cast types Value as object whatever its declared type, so HasProperty sees it
            // through the same signature as the id members above.
            HasProperty((Expression<Func<ItemCustomFieldValue, object>>)((customFieldValue) => customFieldValue.Value));
        }
    }
}
