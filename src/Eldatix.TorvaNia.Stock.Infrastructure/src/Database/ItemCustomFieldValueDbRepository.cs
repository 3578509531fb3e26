/*
 * Persists items' custom field values through the change-tracking base. New values get a generated
 * id. Before the base update, the string references to the custom field and to the item are turned
 * into internal keys by querying each one's own repository.
 */
using System;
using System.Data.Entity;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
    public class ItemCustomFieldValueDbRepository : ChangeTrackingEntityDbRepository<ItemCustomFieldValue>,
        IItemCustomFieldValueRepository
    {
        private readonly ICustomFieldRepository _customFieldRepository;
        private readonly IItemRepository _itemRepository;

        public ItemCustomFieldValueDbRepository(DbContext dbContext, 
            ICustomFieldRepository customFieldRepository, IItemRepository itemRepository) : base(dbContext)
        {
            _customFieldRepository = customFieldRepository;
            _itemRepository = itemRepository;
        }

        public override void Add(ItemCustomFieldValue item)
        {
            // A null or empty Id is replaced with a new GUID string, and a supplied Id is kept, so
            // callers may pass values with or without ids.
            if (string.IsNullOrEmpty(item.Id))
            {
                item.Id = Guid.NewGuid().ToString();
            }
            
            base.Add(item);
        }

        protected override void UpdateInternalIds(ItemCustomFieldValue item)
        {
            // Each key is looked up only while it is zero or negative, so a key already set is
            // never overwritten. SingleOrDefault throws if two rows share the same Id.
            item.CustomFieldInternalId = 
                item.CustomFieldInternalId <= 0 
                    ? _customFieldRepository.Get().Where(x => x.Id == item.CustomFieldId).Select(x => x.InternalId).SingleOrDefault() 
                    : item.CustomFieldInternalId;

            item.ItemInternalId = item.ItemInternalId <= 0 
                    ? _itemRepository.Get().Where(x => x.Id == item.ItemId).Select(x => x.InternalId).SingleOrDefault() 
                    : item.ItemInternalId;

            base.UpdateInternalIds(item);
        }
    }
}
