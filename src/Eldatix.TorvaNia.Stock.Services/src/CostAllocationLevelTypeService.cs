/*
 * Manages cost allocation level types on top of the generic stock entity service, hooking each add
 * and update path before the base call. Adds fill in missing or templated Ids from a batch of
 * repository-issued Ids. Updates copy IsFixed back from the stored rows, so callers can't change
 * it through Update or UpdateMany. CreateDefaults lazily seeds a fixed type for each default name,
 * reusing a stored type with the same name when one exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Contracts.Model;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services
{
    public class CostAllocationLevelTypeService : StockEntityService<CostAllocationLevelType>, ICostAllocationLevelTypeService
    {

        /// <summary>
        /// Seed names used by CreateDefaults, which matches stored types by exact Name, so renaming
        /// an entry here creates a new type instead of updating the old one.
        /// </summary>
        public static readonly string[] CostAllocationLevelDefaultTypeNames = {
            "Project",
            "Machine",
            "Operation",
            "Component",
            "Work order",
            "Order",
            "Production cell",
            "Site",
            "Department",
            "Organization"
        };

        public CostAllocationLevelTypeService(
            ICostAllocationLevelTypeRepository repository, 
            ObjectCopier copier) 
            : base(repository, copier)
        {
        }

        public override void Add(CostAllocationLevelType item)
        {
            OnAddMany(item.Yield());

            base.Add(item);
        }

        public override void AddMany(IReadOnlyCollection<CostAllocationLevelType> entities)
        {
            OnAddMany(entities);

            base.AddMany(entities);
        }

        private void OnAddMany(IReadOnlyCollection<CostAllocationLevelType> entities)
        {
            if (entities == null || !entities.Any())
            {
                return;
            }

            // Reserves one Id per entity up front; entities that keep their own Id leave their
            // reserved Id unused, so the queue never runs short.
            var idsQueue = new Queue<string>(Repository.GetIds(entities.Count));

            void Add(CostAllocationLevelType item)
            {
                if (string.IsNullOrEmpty(item.Id))
                {
                    item.Id = idsQueue.Dequeue();
                    return;
                }

                // Every occurrence of the token is replaced by the same single Id, so
                // "Default.#ID#" with a dequeued "42" becomes "Default.42"; Ids without the token
                // are kept as given.
                if (item.Id.Contains("#ID#"))
                {
                    item.Id = item.Id.Replace("#ID#", idsQueue.Dequeue());
                }
            }

            foreach (var entity in entities)
            {
                Add(entity);
            }
        }

        public override bool Update(CostAllocationLevelType item, string id)
        {
            OnUpdateMany(item.Yield());

            return base.Update(item, id);
        }

        public override void UpdateMany(IReadOnlyCollection<CostAllocationLevelType> entities)
        {
            OnUpdateMany(entities);

            base.UpdateMany(entities);
        }

        private void OnUpdateMany(IReadOnlyCollection<CostAllocationLevelType> entities)
        {
            if (entities == null || !entities.Any())
            {
                return;
            }

            var ids = new HashSet<string>(entities.Select(x => x.Id));

            // Loads only Id and IsFixed for the stored rows matching the incoming Ids, keyed by
            // Id; an incoming entity whose Id isn't stored has no entry, and the lookup below
            // throws KeyNotFoundException.
            var levelTypesCache = Repository.Get()
                .Filter(ids, x => ids.Contains(x.Id), x => new { x.Id, x.IsFixed }, x => ids.Contains(x.Id))
                .ToDictionary(x => x.Id);

            void SetIsFixed(CostAllocationLevelType levelType)
            {
                var fixedLevelType = levelTypesCache[levelType.Id];
                // The caller's value is discarded, so IsFixed can only be changed by paths that
                // skip this hook, such as AddOrUpdateForDefault.
                levelType.IsFixed = fixedLevelType.IsFixed;
            }

            foreach (var levelType in entities)
            {
                SetIsFixed(levelType);
            }
        }

        /// <summary>
        /// Runs as an iterator: nothing is written until the result is enumerated, and each default
        /// is added or updated only when its element is reached.
        /// </summary>
        public IEnumerable<CostAllocationLevelType> CreateDefaults()
        {

            foreach (var name in CostAllocationLevelDefaultTypeNames)
            {
                var defaultLevelType = new CostAllocationLevelType
                {
                    Id = "Default.#ID#",
                    Name = name,
                    IsFixed = true
                };

                var item = AddOrUpdateForDefault(defaultLevelType);

                yield return item;
            }
        }

        private CostAllocationLevelType AddOrUpdateForDefault(CostAllocationLevelType item)
        {

            var existingItem = this.Repository.Get().FirstOrDefault(i => i.Name == item.Name);
            if (existingItem != null)
            {
                item.Id = existingItem.Id;
                // Calls base.Update directly, skipping OnUpdateMany, so the default's IsFixed =
                // true overwrites the stored flag of the same-named type.
                base.Update(item, item.Id);
            }
            else
            {
                // Goes through the overridden Add, so the "#ID#" placeholder in the Id is replaced
                // with a fresh repository Id.
                Add(item);
            }

            return item;
        }
    }
}
