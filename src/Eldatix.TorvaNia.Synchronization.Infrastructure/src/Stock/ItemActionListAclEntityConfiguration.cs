/*
 * Adds the two list-link members of ItemActionListAcl to what the
 * SynchronizationAclEntityConfiguration base sets up, after passing it storage, validator and the
 * name "ItemActionListAcl".
 */
using System;
using System.Linq.Expressions;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class ItemActionListAclEntityConfiguration : SynchronizationAclEntityConfiguration<ItemActionListAcl>
    {
        public ItemActionListAclEntityConfiguration(IDataTransferStorage<ItemActionListAcl> service, IEntityValidationService<ItemActionListAcl> validator)
            : base(service, validator, typeof(ItemActionListAcl).Name)
        {
            // Internal is a prefix in the second member name (InternalItemActionListId), not a
            // suffix as in ItemActionListInternalId on ItemAction.
            HasProperty((Expression<Func<ItemActionListAcl, object>>)((customFieldValue) => customFieldValue.ItemActionListId));
            HasProperty((Expression<Func<ItemActionListAcl, object>>)((customFieldValue) => customFieldValue.InternalItemActionListId));
        }
    }
}
