/*
 * Adds the two item-link members of ItemAcl to what the SynchronizationAclEntityConfiguration base
 * sets up, after passing it storage, validator and the name "ItemAcl".
 */
using System;
using System.Linq.Expressions;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class ItemAclEntityConfiguration : SynchronizationAclEntityConfiguration<ItemAcl>
    {
        public ItemAclEntityConfiguration(IDataTransferStorage<ItemAcl> service, IEntityValidationService<ItemAcl> validator)
            : base(service, validator, typeof(ItemAcl).Name)
        {
            // The member here is InternalItemId, not the ItemInternalId used on other item-linked
            // entities, and the lambdas must match ItemAcl exactly.
            HasProperty((Expression<Func<ItemAcl, object>>)((itemAcl) => itemAcl.ItemId));
            HasProperty((Expression<Func<ItemAcl, object>>)((itemAcl) => itemAcl.InternalItemId));
        }
    }
}
