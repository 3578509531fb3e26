/*
 * Manages cost allocation sets, giving new sets Ids from a reserved batch and removing each set's
 * levels and structures before the set itself is deleted. Single and batch deletes both pass
 * through OnDeleteMany. It collects dependents by SetId from the injected level and structure
 * services and hands them off before the base delete runs.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts.Model;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services
{
    public class CostAllocationSetService : StockEntityService<CostAllocationSet>, ICostAllocationSetService
    {
        /// <summary>
        /// Sources of the dependent levels and structures that OnDeleteMany finds and removes.
        /// </summary>
        private readonly ICostAllocationLevelService _caLevelService;
        private readonly ICostAllocationStructureService _caStructureService;

        public CostAllocationSetService(
            ICostAllocationSetRepository repository, 
            ICostAllocationLevelService costAllocationLevelService,
            ICostAllocationStructureService costAllocationStructureService,
            ObjectCopier copier)
            : base(repository, copier)
        {
            _caLevelService = costAllocationLevelService;
            _caStructureService = costAllocationStructureService;
        }

        public override void Add(CostAllocationSet item)
        {
            OnAddMany(item.Yield());

            base.Add(item);
        }

        public override void AddMany(IReadOnlyCollection<CostAllocationSet> entities)
        {
            OnAddMany(entities);

            base.AddMany(entities);
        }

        private void OnAddMany(IReadOnlyCollection<CostAllocationSet> entities)
        {
            if (entities == null || !entities.Any())
            {
                return;
            }
            
            // One Id is reserved per entity. An entity with a null or empty Id takes a whole Id,
            // an Id containing "#ID#" gets one in place of the token, and any other Id is left
            // alone.
            var idsQueue = new Queue<string>(Repository.GetIds(entities.Count));

            void Add(CostAllocationSet item)
            {
                if (string.IsNullOrEmpty(item.Id))
                {
                    item.Id = idsQueue.Dequeue();
                    return;
                }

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

        public override bool Delete(string id)
        {
            // A missing set returns false before any dependent is touched.
            var entity = Repository.Get(id);
            if (entity == null)
            {
                return false;
            }

            OnDeleteMany(entity.Yield()); 

            return Delete(entity);
        }

        public override void DeleteMany(IReadOnlyCollection<CostAllocationSet> entities)
        {
            OnDeleteMany(entities);

            base.DeleteMany(entities);
        }

        private void OnDeleteMany(IReadOnlyCollection<CostAllocationSet> entities)
        {
            if (entities == null || !entities.Any())
            {
                return;
            }
            
            // The Id set drives both queries, matching every level and structure whose SetId
            // belongs to one of the sets being deleted.
            var ids = new HashSet<string>(entities.Select(x => x.Id));

            // ToArray materializes the matches, so the deletions below don't run while the queries
            // are still being enumerated.
            var levelsToDelete = _caLevelService.Get().Filter(
                ids,
                x => ids.Contains(x.SetId),
                x => x,
                x => ids.Contains(x.SetId))
                    .ToArray();

            var structuresToDelete = _caStructureService.Get().Filter(
                    ids,
                    x => ids.Contains(x.SetId),
                    x => x,
                    x => ids.Contains(x.SetId))
                .ToArray();

            // Levels go through the level service's DeleteFromParent and structures through the
            // DeleteRelatedEntities helper; both run before the caller deletes the set itself.
            _caLevelService.DeleteFromParent(levelsToDelete);
            DeleteRelatedEntities(structuresToDelete, _caStructureService);
        }
    }
}
