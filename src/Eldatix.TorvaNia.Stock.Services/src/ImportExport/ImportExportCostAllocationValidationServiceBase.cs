/*
 * Checks imported cost allocation hierarchy rows against stored data and returns one result per
 * row. The set ids of the whole batch are gathered first, and two caches are built from them with
 * one query each: the known set external ids, and a lookup of hierarchy-level instances keyed by
 * set, value and parent id. Each row is then checked in turn. Its set must exist, its levels must
 * be filled from the first one with no gaps, and each level's value must resolve under the
 * instance found for the level above.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
	public class ImportExportCostAllocationValidationServiceBase : EntityValidationServiceBase
    {
		protected readonly ICostAllocationSetRepository _setRepository;
		protected readonly ICostAllocationInstanceRepository _instanceRepository;

		protected readonly StockEventSource _log;

		public ImportExportCostAllocationValidationServiceBase(ICostAllocationSetRepository setRepository, ICostAllocationInstanceRepository instanceRepository, StockEventSource log)
		{
			_setRepository = setRepository;
			_instanceRepository = instanceRepository;
			_log = log;
		}

		/// <summary>
		/// Null or empty input gives an empty dictionary. Rows that are equal by T's equality make
		/// ToDictionary throw ArgumentException.
		/// </summary>
		protected IDictionary<T, EntityValidationResult> ValidateManyHierarchies<T>(IReadOnlyCollection<T> entities, Operation operation) where T : ImportExportCostAllocationHierarchy
		{
			if (entities == null || !entities.Any())
			{
				return new Dictionary<T, EntityValidationResult>();
			}

			var setIds = new HashSet<string>(entities.Select(x => x.SetExternalId));
			// Holds only the external ids of sets that exist, so a row's set can be checked
			// without touching the repository again.
			var setCache = new HashSet<string>(_setRepository.Get().Filter(setIds, x => setIds.Contains(x.ExternalId), x => x.ExternalId, setIds.Contains));

			// Only instances on hierarchy levels are loaded. The key is set, value and parent id, so a
			// value matches only under the instance found one level above.
			var instanceCache = _instanceRepository.Get()
				.Where(x => x.Definition.Level.Type == Lookups.CostAllocationValueType.Hierarchy)
				.Filter(setIds, x => setIds.Contains(x.Definition.Level.Set.ExternalId), x => new
				{
					x.Id,
					x.ParentId,
					SetExternalId = x.Definition.Level.Set.ExternalId,
					x.Definition.Value
				}, x => setIds.Contains(x.SetExternalId))
				.ToLookup(x => new ValueTuple<string, string, string>(x.SetExternalId, x.Value, x.ParentId), x => x.Id);

			// Every row gets a result: the first failed check gives a Critical result, and a row
			// that passes them all gives Ok.
			return entities.ToDictionary(x => x, entity =>
			{
				if (!setCache.Contains(entity.SetExternalId))
				{
					_log.CASetNotExist(operation.ToString(), entity.SetExternalId);

					return Critical("CASetMissingInDefinition");
				}

				List<string> caHierarchies = new List<string>(8)
				{
					entity.CAHierarchy, entity.CAHierarchy2, entity.CAHierarchy3, entity.CAHierarchy4,
					entity.CAHierarchy5, entity.CAHierarchy6, entity.CAHierarchy7, entity.CAHierarchy8
				};

				// Example: levels "A", "", "C" give last value index 2 and first empty index 1, so
				// the gap is rejected. Levels "A", "B" with the rest empty give 1 and 2, which is
				// accepted.
				int lastHierarchyWithValue = caHierarchies.FindLastIndex(x => !string.IsNullOrWhiteSpace(x));

				int firstEmptyHierarchy = caHierarchies.FindIndex(string.IsNullOrWhiteSpace);

				if (string.IsNullOrWhiteSpace(entity.CAHierarchy) || (firstEmptyHierarchy > -1 && firstEmptyHierarchy < lastHierarchyWithValue))
				{
					_log.CAHierarchyIsNotCompleted(System.Threading.Thread.CurrentPrincipal.GetCustomerId(), operation.ToString());
					return Critical("IncompleteCAHierarchyList");
				}

				// The first level is looked up with a null parent id, so it must match a root
				// instance of the set.
				string parentId = null;
				for (int i = 0; i < caHierarchies.Count; i++)
				{
					string hierarchy = caHierarchies[i];

					if (string.IsNullOrEmpty(hierarchy))
					{
						break;
					}

					// A missing key yields an empty sequence from the lookup, so parentId becomes
					// null and the row fails below. Each found id becomes the parent key for the
					// next level.
					parentId = instanceCache[new ValueTuple<string, string, string>(entity.SetExternalId, hierarchy, parentId)].FirstOrDefault();

					if (string.IsNullOrEmpty(parentId))
					{
						// The index i passed here counts from zero, so the first level is logged
						// as 0.
						_log.CAHierarchyValueNotFound(System.Threading.Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), hierarchy, i);
						return Critical("CAValuesMissing");
					}
				}

				return Ok();
			});
		}
	}
}
