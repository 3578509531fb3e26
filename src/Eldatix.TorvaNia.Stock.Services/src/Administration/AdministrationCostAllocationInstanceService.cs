/*
 * Adds administration operations to a cost allocation instance service. Single and bulk deletes
 * first clear each instance's item, user and user group relations. It also builds a
 * parent-to-child chain of new instances from a set of definitions ordered by level, and runs bulk
 * restriction and hierarchy updates. Those updates and hierarchy deletion return a JSON array of
 * status strings. DeleteHierarchy collects its targets first, then removes them from the deepest
 * level upward inside a single unit of work.
 */
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Tasks.Contracts.EntityHandlers;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
	public partial class AdministrationCostAllocationInstanceService : CostAllocationInstanceService, IAdministrationCostAllocationInstanceService
	{
		private readonly ICostAllocationDefinitionRepository _definitions;
		private readonly ICostAllocationLevelRepository _levelRepository;
		private readonly IItemRepository _itemRepository;
		private readonly ICostAllocationInstanceItemRelationService _itemRelationService;
		private readonly ICostAllocationInstanceUserGroupRelationService _userGroupRelationService;
		private readonly ICostAllocationInstanceUserRelationService _userRelationService;
		private readonly IMaterializeCostAllocationsHandler _materializeCostAllocationsHandler;
		private readonly IUnitOfWorkConfigurator _unitOfWorkConfigurator;

		private readonly List<string> _updatedEntities = new List<string>();
		private Dictionary<string, string> _itemExternalIdToId;

		public AdministrationCostAllocationInstanceService(ICostAllocationInstanceRepository repository,
			ICostAllocationDefinitionRepository definitions,
			ICostAllocationLevelRepository levelRepository,
			IItemRepository itemRepository,
			ICostAllocationInstanceItemRelationService itemRelationService,
			ICostAllocationInstanceUserGroupRelationService userGroupRelationService,
			ICostAllocationInstanceUserRelationService userRelationService,
			ObjectCopier copier,
			IMaterializeCostAllocationsHandler materializeCostAllocationsHandler,
			IUnitOfWorkConfigurator unitOfWorkConfigurator) : base(repository, copier)
		{
			_definitions = definitions;
			_levelRepository = levelRepository;
			_itemRepository = itemRepository;
			_itemRelationService = itemRelationService;
			_userGroupRelationService = userGroupRelationService;
			_userRelationService = userRelationService;
			_materializeCostAllocationsHandler = materializeCostAllocationsHandler;
			_unitOfWorkConfigurator = unitOfWorkConfigurator;
			_itemExternalIdToId = new Dictionary<string, string>();
		}

		/// <summary>
		/// Relations are removed before the instances themselves, so no relation row is left
		/// referring to a deleted instance.
		/// </summary>
		public override void DeleteMany(IReadOnlyCollection<CostAllocationInstance> items)
		{
			OnDeleteMany(items);

			base.DeleteMany(items);
		}

		public override bool Delete(string id)
		{
			// An unknown id returns false without calling any relation service.
			var item = Repository.Get(id);
			if (item == null) return false;

			OnDeleteMany(new[] { item });

			return base.Delete(item);
		}

		public override bool Delete(CostAllocationInstance item)
		{
			OnDeleteMany(new[] { item });

			return base.Delete(item);
		}

		private void OnDeleteMany(IReadOnlyCollection<CostAllocationInstance> entities)
		{
			// Null or empty input returns at once, so no relation service is called.
			if (entities == null || !entities.Any()) return;

			// The set collapses duplicates when the same instance appears more than once in the
			// input.
			var ids = new HashSet<string>(entities.Select(x => x.Id));

			DeleteItemRelationsFromInstances<CostAllocationInstanceItemRelation>(_itemRelationService, ids);
			DeleteItemRelationsFromInstances<CostAllocationInstanceUserRelation>(_userRelationService, ids);
			DeleteItemRelationsFromInstances<CostAllocationInstanceUserGroupRelation>(_userGroupRelationService, ids);
		}

		public void CreateUnitsStructure(IEnumerable<string> definitionIds)
		{
			// Keyed by level, so when several definitions share a level the last one in
			// definitionIds wins and each level gets one instance.
			var definitions = new Dictionary<CostAllocationLevel, CostAllocationDefinition>();
			foreach (var definitionId in definitionIds)
			{
				var definition = _definitions.Get(definitionId);
				definitions[definition.Level] = definition;
			}

			CostAllocationInstance parent = null;
			// Levels ascend by Order and each new instance becomes the parent of the next. For
			// example, levels with Order 1, 2 and 3 give a chain where 1 is the parent of 2 and 2
			// is the parent of 3.
			foreach (var level in definitions.Keys.OrderBy(k => k.Order).ToArray())
			{
				var definition = definitions[level];
				var newInstance = new CostAllocationInstance
				{
					DefinitionId = definition.Id,
					Definition = definition
				};
				if (parent != null)
				{
					newInstance.Parent = parent;
					newInstance.ParentId = parent.Id;
				}

				parent = newInstance;

				Repository.Add(newInstance);
			}
		}

		public string UpdateRestrictions(IEnumerable<ClientCostAllocationInstance> clientInstances, string caSetId, RestrictionUpdateMode mode)
		{
			var updated = new List<string>();

			// Empty input returns "[]" without opening a unit of work.
			if (clientInstances == null || !clientInstances.Any())
				return JsonConvert.SerializeObject(updated.ToArray());

			using (_unitOfWorkConfigurator.BeginUnitOfWork($"{nameof(AdministrationCostAllocationInstanceService)}.{nameof(UpdateRestrictions)}(mode: {mode}).{caSetId}"))
			{
				// Each top-level client instance is paired with a null int? because no parent
				// value applies at the start.
				InnerUpdateRestrictions(clientInstances.Select(x => (x, (int?)null)).ToArray(), updated, caSetId, mode);
			}

			return JsonConvert.SerializeObject(updated.ToArray());
		}

		public string DeleteHierarchy(IEnumerable<ClientCostAllocationInstance> clientInstances, string caSetId)
		{
			if (clientInstances == null || !clientInstances.Any())
				return JsonConvert.SerializeObject(new string[0]);

			// Keyed by internal id. Item2 is the step type, Item3 is the value (both appear in the
			// status text), and Item4 is the nesting depth.
			Dictionary<int, (CostAllocationInstance, string, string, int)> instancesToDelete = new Dictionary<int, (CostAllocationInstance, string, string, int)>();
			// Per internal id, the number of stored children still present. A null or zero count
			// does not block deletion.
			Dictionary<int, int?> instancesChildernCount = new Dictionary<int, int?>();

			// collect all the children starting from the top one
			CollectInstancesToDelete(clientInstances.Select(x => (x, (int?)null)).ToArray(), 0, instancesToDelete, instancesChildernCount, caSetId);

			List<string> updated = new List<string>();
			// Passes run from the deepest collected depth down to 0. For example, depths 0, 1 and
			// 2 are handled in the order 2, 1, 0.
			var currentNestingLevel = instancesToDelete.Select(x => x.Value.Item4).Max();
			using (_unitOfWorkConfigurator.BeginUnitOfWork($"{nameof(AdministrationCostAllocationInstanceService)}.{nameof(DeleteHierarchy)}.{caSetId}"))
			{
				while (currentNestingLevel > -1)
				{
					// Only entries at the current depth that no remaining collected entry names as
					// their parent and that have no stored children left are taken, so children are
					// always handled before the entries above them.
					var instances = instancesToDelete.Where(x => Enumerable.All(instancesToDelete, y => y.Value.Item1.InternalParentId != x.Key) && !(instancesChildernCount[x.Key] > 0) && x.Value.Item4 == currentNestingLevel).ToArray();

					if (instances.Any())
					{
						// Relations for the whole batch are removed before any instance in it is
						// deleted.
						var internalIds = new HashSet<int>(instances.Select(x => x.Value.Item1.InternalId));

						DeleteItemRelationsFromInstances<CostAllocationInstanceItemRelation>(_itemRelationService, internalIds);
						DeleteItemRelationsFromInstances<CostAllocationInstanceUserGroupRelation>(_userGroupRelationService, internalIds);
						DeleteItemRelationsFromInstances<CostAllocationInstanceUserRelation>(_userRelationService, internalIds);

						foreach (var toR in instances)
						{
							Repository.Delete(toR.Value.Item1);
							instancesToDelete.Remove(toR.Key);
							if (toR.Value.Item1.InternalParentId != null)
							{
								// Decrementing the parent's count lets it qualify on a later,
								// shallower pass. For example, a parent with a count of 2 reaches
								// 0 once both children are deleted.
								instancesChildernCount[toR.Value.Item1.InternalParentId.Value] = instancesChildernCount[toR.Value.Item1.InternalParentId.Value] - 1;
							}
							updated.Add($"Instance: Value='{toR.Value.Item3}', StepType='{toR.Value.Item2}', Status=Deleted");
						}
					}

					currentNestingLevel--;
				}
			}
			return JsonConvert.SerializeObject(updated.ToArray());
		}

		public string UpdateHierarchy(IEnumerable<ClientCostAllocationInstance> instances, string caSetId)
		{
			var updated = new List<string>();

			if (instances == null || !instances.Any())
				return JsonConvert.SerializeObject(updated.ToArray());

			// Both caches are created fresh on each call, so lookups are shared only among the
			// instances of this request.
			var instancesCache = new Dictionary<(string caSetId, string stepType, string value), (string id, int internalId)>();
			var definitionsCache = new Dictionary<(string caSetId, string stepType), (string id, int internalId)>();
			InnerUpdateHierarchy(instances.Select(x => (x, default((string, int)?))).ToArray(), updated, caSetId, instancesCache, definitionsCache);

			return JsonConvert.SerializeObject(updated.ToArray());
		}
	}
}
