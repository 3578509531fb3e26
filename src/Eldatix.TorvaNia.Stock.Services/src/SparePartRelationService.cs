/*
 * Stores relations between an item and its spare parts, and prepares every relation before it is
 * added or updated, whether singly or in bulk. Preparing a relation gives it an Id and copies the
 * internal ids of its item and spare part from the item repository. ReCreateRelations and
 * DeleteRelations replace or clear all relations of one item by calling this service's own Add and
 * Delete.
 */
using Eldatix.TorvaNia.Domain.Services.Extensions;
using System.Linq;
namespace Eldatix.TorvaNia.Stock.Services
{
    using System.Collections.Generic;
    using System;
    using Eldatix.TorvaNia.Domain.Model;
    using Eldatix.TorvaNia.Domain.Services;
    using Eldatix.TorvaNia.Infrastructure.Data;
    using Eldatix.TorvaNia.Stock.Contracts.Services;
    using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

    public class SparePartRelationService : StockEntityService<SparePartRelation>, ISparePartRelationService
    {
        private readonly IItemRepository _itemRepository;

        public SparePartRelationService(
            ISparePartRelationRepository repository, 
            IItemRepository itemRepository,
            ObjectCopier copier) : base(repository, copier)
        {
            _itemRepository = itemRepository;
        }

        public override void Add(SparePartRelation item)
        {
            OnAddOrUpdateMany(new[] { item });
            base.Add(item);
        }

        public override void AddMany(IReadOnlyCollection<SparePartRelation> entities)
        {
            OnAddOrUpdateMany(entities);
            base.AddMany(entities);
        }

        /// <summary>
        /// Looks up all item and spare part ids in the batch with one query rather than one query
        /// per relation. A null or empty batch is left unchanged.
        /// </summary>
        private void OnAddOrUpdateMany(IReadOnlyCollection<SparePartRelation> entities)
        {
            if (entities == null || !entities.Any())
            {
                return;
            }

            var ids = new HashSet<string>(entities.Select(x => x.ItemId).Concat(entities.Select(x => x.SparePartId)).Distinct());

            var existingItemIds = _itemRepository.Get()
                .Filter(ids, x => ids.Contains(x.Id), x => new { Id = x.Id, InternalId = x.InternalId }, x => ids.Contains(x.Id))
                .ToDictionary(x => x.Id);

            foreach (var item in entities)
            {
                // An empty Id gets a new GUID. An Id that contains the #ID# token has that token
                // replaced by a GUID, so an Id such as prefix-#ID# becomes unique.
                if (string.IsNullOrEmpty(item.Id))
                {
                    item.Id = Guid.NewGuid().ToString();
                }
                else if (item.Id.Contains("#ID#"))
                {
                    item.Id = item.Id.Replace("#ID#", Guid.NewGuid().ToString());
                }

                {
                    // The anonymous instance only gives the out variable the same type as the
                    // dictionary values. If an id is not found among the items, the internal id
                    // already on the relation is kept.
                    var x = new {Id = default(string), InternalId = default(int)};
                    item.ItemInternalId = existingItemIds.TryGetValue(item.ItemId, out x) ? x.InternalId : item.ItemInternalId;
                }
                {
                    var x = new { Id = default(string), InternalId = default(int) };
                    item.SparePartInternalId = existingItemIds.TryGetValue(item.SparePartId, out x) ? x.InternalId : item.SparePartInternalId;
                }
            }
        }

        public override bool Update(SparePartRelation item, string id)
        {
            OnAddOrUpdateMany(new[] { item });

            return base.Update(item, id);
        }

        public override void UpdateMany(IReadOnlyCollection<SparePartRelation> entities)
        {
            OnAddOrUpdateMany(entities);
            base.UpdateMany(entities);
        }

        public void ReCreateRelations(SparePartRelation[] spareParts)
        {
            // Every relation in the array is treated as belonging to the item of the first one,
            // and First throws on an empty array. Only that item's old relations are removed, and
            // then each entry goes through Add, which prepares it.
            var itemId = spareParts.Select(x => x.ItemId).First();

            DeleteRelations(itemId);

            foreach (var item in spareParts)
            {
                Add(item);
            }
        }
        public void DeleteRelations(string itemId)
        {
            // The matches are collected before deleting, so the query is not read while rows are
            // being removed.
            var entities = Repository.Get().Where(x => x.ItemId == itemId).ToArray();

            foreach (var entity in entities)
            {
                Delete(entity.Id);
            }
        }
    }
}
