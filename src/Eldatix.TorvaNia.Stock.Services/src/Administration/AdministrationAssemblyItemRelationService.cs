/*
 * Maintains the relations between assemblies and their component items, and keeps each affected
 * assembly's StandardCost in step with them. Single add, update and delete calls route into the
 * matching *Many method. Each *Many method writes the relations in one unit of work, then opens a
 * second one to recompute cost for every AssemblyId it touched. Before adds and updates are saved,
 * blank Ids get a new GUID and internal ids are copied from the matching items. Cost is the sum of
 * quantity times StandardCost over components of type Assembly, rounded to two places.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public class AdministrationAssemblyItemRelationService : AssemblyItemRelationService, IAdministrationAssemblyItemRelationService
    {
        /// <summary>
        /// Used both to look up internal ids and to read and write assembly costs.
        /// </summary>
        private IItemService _itemService;
        private readonly IUnitOfWorkConfigurator _unitOfWorkConfigurator;

        public AdministrationAssemblyItemRelationService(IAssemblyItemRelationRepository repository,
            IItemService itemService, ObjectCopier copier, IUnitOfWorkConfigurator unitOfWorkConfigurator)
            : base(repository, copier)
        {
            _unitOfWorkConfigurator = unitOfWorkConfigurator;
            _itemService = itemService;
        }

        /// <summary>
        /// Routing through AddMany gives a single add the same id filling and cost recalculation as
        /// a batch.
        /// </summary>
        public override void Add(AssemblyItemRelation item)
        {
            AddMany(new[] { item });
        }

        /// <summary>
        /// Save many assembly item relations
        /// </summary>
        /// <param name="entities"></param>
        public override void AddMany(IReadOnlyCollection<AssemblyItemRelation> entities)
        {
            HashSet<string> affectedAssemblyIds;
            // OnAddOrUpdateMany runs before base.AddMany so Ids and internal ids are set before
            // the relations are saved; cost recalculation only starts after this unit of work is
            // disposed.
            using (_unitOfWorkConfigurator.BeginUnitOfWork("AdministrationAssemblyItemRelationService.AddMany"))
            {
                OnAddOrUpdateMany(entities);
                base.AddMany(entities);
            }
            // Duplicate AssemblyIds collapse: three relations under A and one under B give {A, B},
            // so each assembly is recalculated once.
            affectedAssemblyIds = new HashSet<string>(entities.Select(e => e.AssemblyId));
            using (_unitOfWorkConfigurator.BeginUnitOfWork("AdministrationAssemblyItemRelationService.UpdateStandardCost"))
            {
                OnUpdateStandardCost(affectedAssemblyIds);
            }
        }

        private void OnAddOrUpdateMany(IReadOnlyCollection<AssemblyItemRelation> entities)
        {
            if ((entities == null) || !entities.Any())
                return;
            
            // Both sides of every relation go into one set, so a single query returns internal ids
            // for assemblies and components alike.
            var ids = new HashSet<string>(entities.Select(x => x.AssemblyId).Concat(entities.Select(x => x.AssemblyItemId)).Distinct());
            var items = _itemService.Get().Filter(ids, x => ids.Contains(x.Id), x => new
            {
                Id = x.Id,
                InternalId = x.InternalId
            }, x => ids.Contains(x.Id))
                .ToDictionary(x => x.Id);
            foreach (var item in entities)
            {
                if (string.IsNullOrEmpty(item.Id))
                {
                    item.Id = Guid.NewGuid().ToString();
                }
                // If no item matches, the internal id already on the relation is kept.
                item.InternalAssemblyId = items.TryGetValue(item.AssemblyId, out var assemblyInfo) ? assemblyInfo.InternalId : item.InternalAssemblyId;
                item.InternalAssemblyItemId = items.TryGetValue(item.AssemblyItemId, out var assemblyItemInfo) ? assemblyItemInfo.InternalId : item.InternalAssemblyItemId;
            }
        }

        /// <summary>
        /// Always returns true once UpdateMany finishes; the relation's own Id identifies the row
        /// to update.
        /// </summary>
        public override bool Update(AssemblyItemRelation item, string id)
        {
            UpdateMany(new[] { item });
            return true;
        }

        public override void UpdateMany(IReadOnlyCollection<AssemblyItemRelation> entities)
        {
            HashSet<string> affectedAssemblyIds;
            using (_unitOfWorkConfigurator.BeginUnitOfWork("AdministrationAssemblyItemRelationService.UpdateMany"))
            {
                OnAddOrUpdateMany(entities);
                base.UpdateMany(entities);
            }
            affectedAssemblyIds = new HashSet<string>(entities.Select(e => e.AssemblyId));
            using (_unitOfWorkConfigurator.BeginUnitOfWork("AdministrationAssemblyItemRelationService.UpdateStandardCost"))
            {
                OnUpdateStandardCost(affectedAssemblyIds);
            }
        }

        /// <summary>
        /// Delete exsisted relations removes from DB and Crete new for specified assembly
        /// </summary>
        /// <param name="itemRelations"></param>
        public void ReCreateRelations(AssemblyItemRelation[] itemRelations)
        {
            // The assembly is taken from the first relation, so all relations are expected to
            // share it; an empty array makes First throw.
            var assemblyId = itemRelations.Select(x => x.AssemblyId).First();
            // Cost is not recalculated here because it is recalculated once after the new
            // relations are added.
            DeleteRelations(assemblyId, updateCost: false);

            foreach (var entity in itemRelations)
            {
                // Ids are filled here because base.Add is called directly; unlike AddMany,
                // internal ids are not copied in this path.
                if (string.IsNullOrEmpty(entity.Id))
                {
                    entity.Id = Guid.NewGuid().ToString();
                }

                // base.Add rather than the override, so adding each relation does not trigger its
                // own cost recalculation.
                base.Add(entity);
            }
            // Passing no assembly makes UpdateStandardCostInternal load it by id.
            UpdateStandardCost(assemblyId: assemblyId, assembly: default);
        }

        public void DeleteRelations(string assemblyId)
        {
            DeleteRelations(assemblyId, updateCost: true);
        }

        private void DeleteRelations(string assemblyId, bool updateCost)
        {
            // The query is materialised before anything is deleted, so rows are not removed while
            // it is still being enumerated.
            var relations = Repository.Get().Where(x => x.AssemblyId == assemblyId).ToArray();
            foreach (var relation in relations)
            {
                // base.Delete skips the override, so deleting a row does not trigger its own cost
                // recalculation.
                base.Delete(relation.Id);
            }
            if (updateCost)
                UpdateStandardCost(assemblyId, default);
        }

        public override bool Delete(string id)
        {
            // The stored relation is loaded so its AssemblyId is known when costs are
            // recalculated.
            var existingItem = Repository.Get(id);
            DeleteMany(new[] { existingItem });
            return true;
        }

        public override bool Delete(AssemblyItemRelation item)
        {
            DeleteMany(new[] { item });
            return true;
        }

        public override void DeleteMany(IReadOnlyCollection<AssemblyItemRelation> entities)
        {
            // Assembly ids are collected before deletion, while the entities still carry them.
            HashSet<string> affectedAssemblyIds = new HashSet<string>(entities.Select(e => e.AssemblyId));
            using (_unitOfWorkConfigurator.BeginUnitOfWork("AdministrationAssemblyItemRelationService.DeleteMany"))
            {
                base.DeleteMany(entities);
            }
            using (_unitOfWorkConfigurator.BeginUnitOfWork("AdministrationAssemblyItemRelationService.UpdateStandardCost"))
            {
                OnUpdateStandardCost(affectedAssemblyIds);
            }
        }

        private void OnUpdateStandardCost(HashSet<string> assemblyIds)
        {
            if ((assemblyIds == null) || !assemblyIds.Any())
            {
                return;
            }

            // Full assembly items are loaded and keyed by Id, so each can be handed to
            // UpdateStandardCostInternal without a query per assembly.
            var assemblies = _itemService.Get().Include(x => x.ServiceCalibration)
                .Filter(assemblyIds, x => assemblyIds.Contains(x.Id), x => x, x => assemblyIds.Contains(x.Id))
                .ToDictionary(x => x.Id);

            // Relations for all affected assemblies are read in one query and grouped by
            // AssemblyId. A lookup yields an empty sequence for a missing key, so an assembly with
            // no relations left gets cost 0.
            var assemblyItems = _itemRelationRepository.Get()
                .Filter(assemblyIds, x => assemblyIds.Contains(x.AssemblyId), x => new
                {
                    x.AssemblyId,
                    x.AssemblyItemId,
                    x.Quantity
                }, x => assemblyIds.Contains(x.AssemblyId)).ToLookup(x => x.AssemblyId);
            var assemblyItemIdsAll = new HashSet<string>(assemblyItems.SelectMany(x => x.Select(i => i.AssemblyItemId)).Distinct());

            // Only components of type Assembly are fetched; any other component adds nothing to
            // the cost.
            var durableAssemblyItems = _itemService.Get()
                .Where(x => x.Type == ItemType.Assembly)
                .Filter(assemblyItemIdsAll, x => assemblyItemIdsAll.Contains(x.Id), x => new
                {
                    x.Id,
                    x.StandardCost
                }, x => assemblyItemIdsAll.Contains(x.Id)).ToArray();

            foreach (var assemblyId in assemblyIds)
            {
                var itemIds = assemblyItems[assemblyId].Select(x => x.AssemblyItemId).Distinct();
                var itemCosts = durableAssemblyItems
                    .Where(x => itemIds.Contains(x.Id))
                    .ToDictionary(x => x.Id, y => y.StandardCost);

                // Example: component X with quantity 3 and cost 1.333 adds 3.999, which rounds to
                // 4.00. Component Y with a null cost is skipped.
                decimal standardCost = CalculateAssemblyStandardCostInternal(assemblyItems[assemblyId].Select(x => (x.AssemblyItemId, x.Quantity)).ToList(),
                    itemCosts);
                UpdateStandardCostInternal(assemblyId, assemblies[assemblyId], standardCost);
            }
        }

        private void UpdateStandardCost(string assemblyId, Item? assembly)
        {
            decimal standardCost = AdministrationAssemblyItemRelationService.CalculateAssemblyStandardCost(assemblyId, _itemRelationRepository, _itemService);
            UpdateStandardCostInternal(assemblyId, assembly, standardCost);
        }

        private void UpdateStandardCostInternal(string assemblyId, Item? assembly, decimal standardCost)
        {
            // With no item supplied, the assembly is loaded by id; First throws if no such item
            // exists.
            assembly ??= _itemService.Get().Where(x => x.Id == assemblyId).First();
            // Update is called only when the value changes, so an unchanged cost writes nothing.
            if (assembly.StandardCost != standardCost)
            {
                assembly.StandardCost = standardCost;
                _itemService.Update(assembly, assembly.Id);
            }
        }

        /// <summary>
        /// Each entry is added separately, so a component listed twice counts twice. Missing or
        /// null costs contribute 0.
        /// </summary>
        private static decimal CalculateAssemblyStandardCostInternal(List<(string Id, int quantity)> assemblyItemQuantities, Dictionary<string, decimal?> itemCosts)
        {
            decimal standardCost = 0;
            foreach (var (assemblyItemId, quantity) in assemblyItemQuantities)
            {
                if (itemCosts.TryGetValue(assemblyItemId, out decimal? itemCost) && itemCost.HasValue)
                {
                    standardCost += itemCost.Value * quantity;
                }
            }

            // Math.Round on decimal rounds midpoints to even: 2.345 becomes 2.34 and 2.355 becomes
            // 2.36.
            return Math.Round(standardCost, 2);
        }

        public static decimal CalculateAssemblyStandardCost(string? assemblyId, IAssemblyItemRelationRepository itemRelationRepository, IItemService itemService)
        {
            // A null or blank id returns 0 without querying anything.
            if (string.IsNullOrWhiteSpace(assemblyId))
            {
                return 0;
            }
            var assemblyItems = itemRelationRepository.Get()
                .Where(x => x.AssemblyId == assemblyId).Select(x => new { x.AssemblyItemId, x.Quantity }).ToArray();
            var assemblyItemQuantities = assemblyItems.Select(x => (x.AssemblyItemId, x.Quantity)).ToList();
            var assemblyItemIds = assemblyItemQuantities.Select(i => i.AssemblyItemId).Distinct().ToArray();
            // Same rule as OnUpdateStandardCost: only components of type Assembly are priced. Here
            // a single assembly is priced with plain Where queries.
            Dictionary<string, decimal?> itemCosts = itemService.Get()
                .Where(x => x.Type == ItemType.Assembly && assemblyItemIds.Contains(x.Id))
                .Select(x => new { x.Id, x.StandardCost })
                .ToDictionary(x => x.Id, y => y.StandardCost);
            decimal standardCost = CalculateAssemblyStandardCostInternal(assemblyItemQuantities, itemCosts);
            return standardCost;
        }
    }
}
