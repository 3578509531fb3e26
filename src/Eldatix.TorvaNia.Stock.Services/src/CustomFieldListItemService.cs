/*
 * Stores custom field list items through the generic stock entity service, giving any item that
 * arrives without an Id a new GUID string before the base add.
 */
using System;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts.Model;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services
{
    public class CustomFieldListItemService : StockEntityService<CustomFieldListItem>, ICustomFieldListItemService
    {
        public CustomFieldListItemService(ICustomFieldListItemRepository repository, ObjectCopier copier) 
            : base(repository, copier)
        {
        }

        public override void Add(CustomFieldListItem item)
        {
            // Only a null or empty Id triggers generation; any Id the caller set is kept
            // unchanged.
            if (string.IsNullOrEmpty(item.Id))
            {
                item.Id = Guid.NewGuid().ToString();
            }

            base.Add(item);
        }
    }
}
