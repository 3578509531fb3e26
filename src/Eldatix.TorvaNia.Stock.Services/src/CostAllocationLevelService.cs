/*
 * Keeps cost allocation levels consistent as they are added, updated and deleted. On add and
 * update, a pre-step fills in derived values before the base service stores the items: ids, order
 * within the set, the physical flag, internal ids copied from the referenced set and level type,
 * and the required and validated flags. Deleting a level first removes the cost allocation
 * definitions that point at it and then renumbers the remaining levels of each affected set.
 * SetLevelAsPhysical and SwitchOrder change existing levels through Update, so the update pre-step
 * runs for them too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services
{
    public class CostAllocationLevelService :
        StockEntityService<CostAllocationLevel>, ICostAllocationLevelService
    {
        /// <summary>
        /// Sets and level types are read only for their Id and InternalId, which are copied onto
        /// new levels.
        /// </summary>
        private readonly ICostAllocationSetRepository _costAllocationSetRepository;
        private readonly ICostAllocationLevelTypeRepository _costAllocationLevelTypeRepository;
        /// <summary>
        /// Used to find and delete the cost allocation definitions that reference a level before
        /// the level itself is removed.
        /// </summary>
        private readonly ICostAllocationDefinitionService _costAllocationDefinitionService;
        /// <summary>
        /// Opens the named units of work that wrap the two phases of a delete.
        /// </summary>
        private readonly IUnitOfWorkConfigurator _unitOfWorkConfigurator;

        public CostAllocationLevelService(
            ICostAllocationLevelRepository repository, 
            ICostAllocationSetRepository costAllocationSetRepository,
            ICostAllocationLevelTypeRepository costAllocationLevelTypeRepository,
            ICostAllocationDefinitionService costAllocationDefinitionService, 
            IUnitOfWorkConfigurator unitOfWorkConfigurator,
            Eldatix.TorvaNia.Infrastructure.Data.ObjectCopier copier, 
            Tasks.Contracts.EntityHandlers.IMaterializeCostAllocationsHandler materializeCostAllocationsHandler) 
            : base(repository, copier, materializeCostAllocationsHandler)
        {
            this._costAllocationDefinitionService = costAllocationDefinitionService;

            this._costAllocationSetRepository = costAllocationSetRepository;

            this._costAllocationLevelTypeRepository = costAllocationLevelTypeRepository;

            this._unitOfWorkConfigurator = unitOfWorkConfigurator;
        }

        /// <summary>
        /// The single-item path goes through the same batch pre-step as AddMany, so a lone level
        /// gets the same derived values.
        /// </summary>
        public override void Add(CostAllocationLevel item)
        {
            this.OnAddMany(new [] { item });

            base.Add(item);

        }

        public override void AddMany(IReadOnlyCollection<CostAllocationLevel> entities)
        {
            this.OnAddMany(entities);

            base.AddMany(entities);
        }

        /// <summary>
        /// Only mutates the incoming items and stores nothing itself. Each lookup is loaded once
        /// for the whole batch, and the loop then fills each item from those in-memory caches.
        /// </summary>
        private void OnAddMany(IReadOnlyCollection<CostAllocationLevel> entities)
        {
            if (entities == null || !entities.Any())
            {
                return;
            }
            

            // One id is fetched for each entity, whether or not it needs one. Items that already
            // have a concrete id leave their id unused in the queue.
            var idsQueue = new Queue<string>(this.Repository.GetIds(entities.Count));

            // The stored levels of the batch's sets are projected to SetId and Order only. They
            // feed both the order computation and the physical check below.
            var setIds = new HashSet<string>(entities.Select(x => x.SetId));
            
            var levelTypeIds = new HashSet<string>(entities.Select(x => x.LevelTypeId));

            var setsCache =
                this._costAllocationSetRepository.Get()
                    .Filter(setIds, x => setIds.Contains(x.Id), x => new { x.Id, x.InternalId }, x => setIds.Contains(x.Id))
                    .ToDictionary(x => x.Id);

            var levelTypesCache =
                this._costAllocationLevelTypeRepository.Get()
                    .Filter(levelTypeIds, x => levelTypeIds.Contains(x.Id), x => new { x.Id, x.InternalId }, x => levelTypeIds.Contains(x.Id))
                    .ToDictionary(x => x.Id);

            var levelsCache =
                this.Repository.Get()
                    .Filter(setIds, x => setIds.Contains(x.SetId), x => new { x.SetId, x.Order }, x => setIds.Contains(x.SetId))
                    .ToLookup(x => x.SetId);

            var batchLevels = new List<CostAllocationLevel>();

            foreach (var item in entities)
            {
                if (string.IsNullOrEmpty(item.Id))
                {
                    // An empty Id takes a fresh id, and an Id containing the "#ID#" placeholder
                    // has it replaced with the fresh id. Any other Id is kept as given.
                    item.Id = idsQueue.Dequeue();
                } 
                else if (item.Id.Contains("#ID#"))
                {
                    item.Id = item.Id.Replace("#ID#", idsQueue.Dequeue());
                }

                // A missing Order goes after the highest order already stored for the set. For
                // example, stored orders 1, 2, 3 give 4, and an empty set gives 1. The lookup is
                // read before this batch is saved, so earlier levels of this batch for the same
                // set are counted as well.
                item.Order = item.Order ?? (levelsCache[item.SetId].Select(x => x.Order).Concat(batchLevels.Where(x => x.SetId == item.SetId).Select(x => x.Order)).DefaultIfEmpty(0).Max() + 1);
                // The item is added only after its own order is computed, so it never counts
                // itself.
                batchLevels.Add(item);

                // A level becomes physical only when its set has no stored levels and no other
                // level of the batch for that set is already physical. For a new set receiving two
                // levels, the first gets true and the second sees the first and gets false. Any
                // stored level in the set gives false.
                item.IsPhysical = !levelsCache[item.SetId].Any() && !entities.Any(x => x.SetId == item.SetId && x.Id != item.Id && x.IsPhysical);
                
                // If the level type or set is not found, the internal id is left as the caller
                // supplied it.
                if (!string.IsNullOrEmpty(item.LevelTypeId) && levelTypesCache.TryGetValue(item.LevelTypeId, out var levelType))
                {
                    item.LevelTypeInternalId = levelType.InternalId;
                }

                if (!string.IsNullOrEmpty(item.SetId) && setsCache.TryGetValue(item.SetId, out var set))
                {
                    item.SetInternalId = set.InternalId;
                }


                UpdateBusinessRequirements(item);
            }
        }


        public override bool Update(CostAllocationLevel item, string id)
        {
            this.OnUpdateMany(new[] { item });

            return base.Update(item, id);
        }

        public override void UpdateMany(IReadOnlyCollection<CostAllocationLevel> entities)
        {
            this.OnUpdateMany(entities);

            base.UpdateMany(entities);
        }

        /// <summary>
        /// For each level, loads its stored Order and the level type's InternalId. Every level in
        /// the batch must already exist: a missing Id makes the dictionary indexer throw
        /// KeyNotFoundException before anything is saved.
        /// </summary>
        private void OnUpdateMany(IReadOnlyCollection<CostAllocationLevel> entities)
        {
            if (entities == null || !entities.Any())
            {
                return;
            }

            var ids = new HashSet<string>(entities.Select(x => x.Id));

            var levelTypeIds = new HashSet<string>(entities.Select(x => x.LevelTypeId));

            var levelTypesCache =
                this._costAllocationLevelTypeRepository.Get()
                    .Filter(levelTypeIds, x => levelTypeIds.Contains(x.Id), x => new { x.Id, x.InternalId }, x => levelTypeIds.Contains(x.Id))
                    .ToDictionary(x => x.Id);

            var levelsCache =
                this.Repository.Get()
                    .Filter(ids, x => ids.Contains(x.Id), x => new { x.Id, x.IsPhysical, x.Order }, x => ids.Contains(x.Id))
                    .ToDictionary(x => x.Id);

            foreach (var level in entities)
            {
                var entry = levelsCache[level.Id];
                // A null Order keeps the stored position, so an update without an order never
                // moves the level.
                level.Order = !level.Order.HasValue ? entry.Order : level.Order;
                if (!string.IsNullOrEmpty(level.LevelTypeId) && levelTypesCache.TryGetValue(level.LevelTypeId, out var levelType))
                {
                    level.LevelTypeInternalId = levelType.InternalId;
                }

                UpdateBusinessRequirements(level);
                
            }
        }


        /// <summary>
        /// LevelTypeInternalId is copied as well, so the value set by the pre-steps reaches the
        /// stored entity.
        /// </summary>
        protected override void CopyProperties(CostAllocationLevel source, CostAllocationLevel target)
        {
            base.CopyProperties(source, target);

            target.LevelTypeInternalId = source.LevelTypeInternalId;
        }


        /// <summary>
        /// Returns false only when no level has the id. Otherwise the level is deleted and its set
        /// renumbered.
        /// </summary>
        public override bool Delete(string id)
        {
            var item = this.Repository.Get(id);
            if (item == null) return false;
            this.OnDeleteMany(new [] { item });

            return true;
        }

        /// <summary>
        /// Always reports true, even if the item was not stored.
        /// </summary>
        public override bool Delete(CostAllocationLevel item)
        {
            this.OnDeleteMany(new [] { item });

            return true;
        }

        public override void DeleteMany(IReadOnlyCollection<CostAllocationLevel> entities)
        {
            this.OnDeleteMany(entities);
        }

        /// <summary>
        /// Runs in two phases. The first unit of work deletes the levels and their definitions. The
        /// remaining levels of each touched set are then read back and renumbered from 1 in their
        /// current order.
        /// </summary>
        private void OnDeleteMany(IReadOnlyCollection<CostAllocationLevel> entities)
        {
            if (entities == null || !entities.Any())
            {
                return;
            }

            using (this._unitOfWorkConfigurator.BeginUnitOfWork(nameof(CostAllocationLevelService) + "." + nameof(this.DeleteMany) + "-" + nameof(Delete)))
            {
                this.DeleteFromParent(entities);
            }


            // Levels without a SetId are deleted but trigger no renumbering.
            var setIds = new HashSet<string>((from x in entities select x.SetId).Distinct().Where(x => !string.IsNullOrEmpty(x)));
            var levelsCache = (from x in this.Repository.Get()
                                  .Where(x =>  setIds.Contains(x.SetId))
                               select x
                              ).ToLookup(x => x.SetId);

            var updatesLevels = new List<CostAllocationLevel>();
            foreach (var setId in setIds)
            {
                var levels = (from x in levelsCache[setId]
                              orderby x.Order
                              select x).ToArray();
                // For example, stored orders 1, 3, 4 after deleting order 2 become 1, 2, 3. Only
                // the levels whose order changed (3 to 2 and 4 to 3) are queued for saving.
                for (var i = 0; i < levels.Length; i++)
                {
                    var level = levels[i];
                    if (level.Order != (i + 1))
                    {
                        level.Order = i + 1;
                        updatesLevels.Add(level);
                    }
                }
            }

            if (updatesLevels.Any())
            {
                using (this._unitOfWorkConfigurator.BeginUnitOfWork(nameof(CostAllocationLevelService) + "." + nameof(this.DeleteMany) + "-" + nameof(this.Update)))
                {
                    // base.UpdateMany is called directly, bypassing this class's update pre-step,
                    // so the new orders are stored as assigned.
                    base.UpdateMany(updatesLevels);
                }
            }
        }


        /// <summary>
        /// Removes the definitions pointing at the given levels and then the levels themselves,
        /// without renumbering. The definition service must also implement
        /// IAdministrationCostAllocationDefinitionService, or the cast throws InvalidCastException.
        /// </summary>
        public void DeleteFromParent(IReadOnlyCollection<CostAllocationLevel> entities)
        {
            if (entities == null || !entities.Any())
            {
                return;
            }

            var ids = new HashSet<string>(entities.Select(x => x.Id));

            var deletes = (from x in this._costAllocationDefinitionService.Get().Filter(
                              ids,
                              x => ids.Contains(x.LevelId),
                              x => x, 
                              x => ids.Contains(x.LevelId))
                          select x).ToArray();

            ((IAdministrationCostAllocationDefinitionService)this._costAllocationDefinitionService).DeleteMany(deletes);
            
            // The definitions are deleted before the levels, so no definition is left referencing
            // a removed level.
            base.DeleteMany(entities);

        }


        /// <summary>
        /// Makes the given level the only physical one in its set and returns it. First() throws
        /// InvalidOperationException when no level has this id.
        /// </summary>
        public CostAllocationLevel SetLevelAsPhysical(string levelId)
        {
            var setId = (from x in this.Repository.Get().Where(x => x.Id == levelId) 
                        select x.SetId).First();


            CostAllocationLevel result = null;

            var levels = (from x in this.Repository.Get().Where(x => x.SetId ==  setId) select x).ToList();

            if (levels.All(x => x.Id != levelId))
            {
                return result;
            }

            // Only levels whose flag actually changes are saved, each through Update and so
            // through the update pre-step.
            foreach (var level in levels)
            {
                if (level.Id == levelId)
                {
                    if (!level.IsPhysical)
                    {
                        level.IsPhysical = true;
                        this.Update(level, level.Id);
                    }
                    result = level;
                }
                else if (level.IsPhysical)
                {
                    level.IsPhysical = false;
                    this.Update(level, level.Id);
                }
            }

            return result;
        }

        /// <summary>
        /// Cost levels become required and validated, and Readonly levels become validated. Flags
        /// are never cleared here, so other types keep whatever the caller set.
        /// </summary>
        private static CostAllocationLevel UpdateBusinessRequirements(CostAllocationLevel item)
        {
           if (item.Type == Lookups.CostAllocationValueType.Cost)
            {
                item.IsRequired = item.IsValidated = true;
            }

            if (item.Type == Lookups.CostAllocationValueType.Readonly)
            {
                item.IsValidated = true;
            }

            return item;
        }

        /// <summary>
        /// Swaps the two stored orders and saves both. Because of &amp;&amp;, the second level is
        /// not saved if updating the first returns false.
        /// </summary>
        public bool SwitchOrder(string firstLevelId, string secondLevelId)
        {
            var first = this.Repository.Get(firstLevelId);
            var second = this.Repository.Get(secondLevelId);

            var firstOrder = first.Order;

            first.Order = second.Order;
            second.Order = firstOrder;

            return this.Update(first, first.Id) && this.Update(second, second.Id);
        }


    }
}
