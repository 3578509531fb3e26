/*
 * Manages cost allocation definitions on top of the generic stock entity service and runs a hook
 * before each base call. Before any add, OnAddMany draws fresh ids from the repository and writes
 * them into the incoming definitions. Before any delete, OnDeleteMany removes the related cost
 * allocation instances through the injected instance service. Because the hooks run first, ids are
 * set before storage and dependent instances go before their definitions.
 */
using System;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;

namespace Eldatix.TorvaNia.Stock.Services
{
    public class CostAllocationDefinitionService : StockEntityService<CostAllocationDefinition>, ICostAllocationDefinitionService, IAdministrationCostAllocationDefinitionService
    {
        private readonly IAdministrationCostAllocationInstanceService _costAllocationInstanceService;

        public CostAllocationDefinitionService(ICostAllocationDefinitionRepository repository, IAdministrationCostAllocationInstanceService costAllocationInstanceService, ObjectCopier copier) : base(repository, copier)
        {
            _costAllocationInstanceService = costAllocationInstanceService;
        }

        public override void Add(CostAllocationDefinition item)
        {
            // Wraps the single item in an array so Add and AddMany share one id-assignment path.
            OnAddMany(new[] { item });
            base.Add(item);
        }

        public override void AddMany(IReadOnlyCollection<CostAllocationDefinition> entities)
        {
            OnAddMany(entities);
            base.AddMany(entities);
        }

        private void OnAddMany(IReadOnlyCollection<CostAllocationDefinition> entities)
        {
            if (entities == null || !entities.Any())
            {
                return;
            }

            // Requests exactly one new id per entity up front; entities that keep an explicit id
            // leave their queued id unused.
            var idsQueue = new Queue<string>(Repository.GetIds(entities.Count));

            void Add(CostAllocationDefinition item)
            {
                if (string.IsNullOrEmpty(item.Id))
                {
                    item.Id = idsQueue.Dequeue();
                    return;
                }
                // An id containing the #ID# placeholder keeps its surrounding text: a second
                // entity "A-#ID#" becomes "A-" followed by the second queued id, and every
                // occurrence gets that same id.
                if (item.Id.Contains("#ID#"))
                {
                    item.Id = item.Id.Replace("#ID#", idsQueue.Dequeue());
                }
            }

            foreach (var e in entities)
            {
                Add(e);
            }
        }

        public override bool Delete(string id)
        {
            var item = Repository.Get(id);
            // An unknown id returns false before any instance is touched.
            if (item == null) return false;
            OnDeleteMany(new[] { item });
            return base.Delete(item);
        }

        public override bool Delete(CostAllocationDefinition item)
        {
            OnDeleteMany(new[] { item });
            return base.Delete(item);
        }

        public override void DeleteMany(IReadOnlyCollection<CostAllocationDefinition> entities)
        {
            OnDeleteMany(entities);
            base.DeleteMany(entities);
        }

        private void OnDeleteMany(IReadOnlyCollection<CostAllocationDefinition> entities)
        {
            if (entities == null || !entities.Any())
            {
                return;
            }

            // Instances are filtered by whether their DefinitionId is in this set, then removed in
            // one DeleteMany call before the definitions themselves are deleted.
            var ids = new HashSet<string>(entities.Select(x => x.Id));
            var itemsToDelete = _costAllocationInstanceService
                                                        .Get()
                                                        .Filter(ids, x => ids.Contains(x.DefinitionId), x => x, x => ids.Contains(x.DefinitionId))
                                                        .ToArray();
            _costAllocationInstanceService.DeleteMany(itemsToDelete);
        }
    }
}
