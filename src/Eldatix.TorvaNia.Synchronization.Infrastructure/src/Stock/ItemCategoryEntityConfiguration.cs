/*
 * Registers the ItemCategory members that synchronize: a required name and the parent reference in
 * both id forms. Storage, validator and the name "ItemCategory" are handed to the base first.
 */
using System;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;
using System.Linq.Expressions;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class ItemCategoryEntityConfiguration : SynchronizationEntityConfiguration<ItemCategory>
    {
        public ItemCategoryEntityConfiguration(IDataTransferStorage<ItemCategory> service, IEntityValidationService<ItemCategory> validator)
            : base(service, validator, typeof(ItemCategory).Name)
        {
            // IsRequired is chained on the value HasProperty returns. Name here is the only
            // property in these configurations marked this way, so changing it affects categories
            // alone.
            HasProperty((Expression<Func<ItemCategory, object>>)((itemConfiguration) => itemConfiguration.Name)).IsRequired();
            HasProperty((Expression<Func<ItemCategory, object>>)((itemConfiguration) => itemConfiguration.ParentId));
            HasProperty((Expression<Func<ItemCategory, object>>)((itemConfiguration) => itemConfiguration.ParentInternalId));
        }
    }
}
