/*
 * Validates daily-use pick list operations for the customer of the current principal: reading a
 * list, checking items before a list is created, listing available items under cost allocation
 * steps, getting a summary and picking. Each public method first calls the private Validate, which
 * checks the predefined pick list setting and that the list exists, and returns a critical result
 * from it unchanged. The later checks re-read the list with the related collections they need. On
 * the first failure they log a specific event and return Critical with a key; otherwise they
 * return Ok.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Validation
{
	public sealed class DailyUsePickListValidationService: EntityValidationServiceBase, IDailyUsePickListValidationService
	{
		private readonly IPickValidationService _pickValidationService;

		private readonly IDeviceViewService _deviceViewService;

		private readonly IPickListRepository _pickListRepository;

		private readonly ICostAllocationLevelRepository _costAllocationLevelRepository;

		private readonly ICostAllocationDefinitionRepository _costAllocationDefinitionRepository;

		private readonly ISettingsViewRepository _settingsViewRepository;

		public DailyUsePickListValidationService(IPickValidationService pickValidationService, IDeviceViewService deviceViewService,
			IPickListRepository pickListRepository, ICostAllocationLevelRepository costAllocationLevelRepository,
			ICostAllocationDefinitionRepository costAllocationDefinitionRepository, ISettingsViewRepository settingsViewRepository)
		{
			_pickValidationService = pickValidationService;
			_deviceViewService = deviceViewService;
			_pickListRepository = pickListRepository;
			_costAllocationLevelRepository = costAllocationLevelRepository;
			_costAllocationDefinitionRepository = costAllocationDefinitionRepository;
			_settingsViewRepository = settingsViewRepository;
		}

		/// <summary>
		/// Shared first step: the setting must be on and a list with this id must exist; isFiltered
		/// also requires it to be usable on this device right now.
		/// </summary>
		private EntityValidationResult Validate(string deviceId, string pickListId, bool isFiltered)
		{
			var customerId = Thread.CurrentPrincipal.GetCustomerId();
			// Single throws unless the settings view returns exactly one row.
			var settingsView = _settingsViewRepository.Get().Single();

			if (!settingsView.EnablePredefinedPickLists)
			{
				StockEventSource.DailyUseInstanceLog.PickListsDisabledInTheSettings(customerId);
				return Critical("PickListsDisableInSettings");
			}

			var pickListsQuery = _pickListRepository.Get().Where(x => x.Id == pickListId);

			if (isFiltered)
			{
				// Filtered lists must be Active, have no end date or one not yet past, and be
				// bound to no device or to this one; a list bound to device "A" and requested from
				// "B" counts as not found.
				pickListsQuery = pickListsQuery.Where(x => x.Status == PickListStatus.Active && (x.ActiveTillDate == null ||
				x.ActiveTillDate >= DateTimeOffset.UtcNow) && (string.IsNullOrEmpty(x.DeviceId) || x.DeviceId == deviceId));
			}

			// SingleOrDefault throws if more than one list shares the id.
			if (pickListsQuery.SingleOrDefault() == null)
			{
				StockEventSource.DailyUseInstanceLog.PickListNotFound(customerId, pickListId, deviceId);
				return Critical("PickListCannotBeFound");
			}

			return Ok();
		}

		/// <summary>
		/// Unfiltered, so an inactive or expired list still passes.
		/// </summary>
		public EntityValidationResult ValidateBeforeGet(string deviceId, string pickListId)
			=> Validate(deviceId, pickListId, false);

		public EntityValidationResult ValidateBeforeCreateList(string deviceId, string pickListId, IReadOnlyCollection<AvailableForPickView> itemsForPick)
		{
			var listValidationResult = Validate(deviceId, pickListId, false);
			if (listValidationResult.IsCritical)
			{
				return listValidationResult;
			}

			var customerId = Thread.CurrentPrincipal.GetCustomerId();
			// Validate already found the list, so pickList is not null here.
			var pickList = _pickListRepository
				.Get()
				.Include(x => x.ItemRelations)
				.SingleOrDefault(x => x.Id == pickListId);
			
			if (itemsForPick == null || itemsForPick.Count() == 0)
			{
				StockEventSource.DailyUseInstanceLog.PickListNoItemsToPick(customerId, deviceId, pickList.ToString());
				return Critical("PickListNoItemsToPick");
			}

			// ToDictionary throws if two item relations share an ItemId.
			var itemsDictionary = pickList.ItemRelations.ToDictionary(x => x.ItemId);

			foreach (var item in itemsForPick)
			{
				if (!itemsDictionary.ContainsKey(item.Id))
				{
					StockEventSource.DailyUseInstanceLog.ItemNotFoundOnThePickList(customerId, deviceId, pickList.ToString(), item.Id);
					return Critical("ItemNotFoundOnPickList");
				}

				var pickItem = itemsDictionary[item.Id];

				// Together with the next test, the cap applies unless both AllowChangeQuantity and
				// AllowPickMoreThanRequested are set. Remaining is QuantityForPick minus
				// PickedQuantity, with null as 0: for 10 and 4, a request of 7 fails and 6 passes.
				// Each entry is checked on its own.
				if (!pickList.AllowChangeQuantity)
				{
					if (item.Quantity > pickItem.QuantityForPick - (pickItem.PickedQuantity ?? 0))
					{
						StockEventSource.DailyUseInstanceLog.CannotPickMoreItemsThanAvailableOnThePickList(
							customerId, deviceId, pickList.ToString(), item.Id, item.Quantity, pickItem.QuantityForPick - (pickItem.PickedQuantity ?? 0));
						return Critical("CannotPickMoreThanAvailableOnPickList");
					}
				}

				if (pickList.AllowChangeQuantity && !pickList.AllowPickMoreThanRequested)
				{
					if (item.Quantity > pickItem.QuantityForPick - (pickItem.PickedQuantity ?? 0))
					{
						StockEventSource.DailyUseInstanceLog.CannotPickMoreItemsThanAvailableOnThePickList(
							customerId, deviceId, pickList.ToString(), item.Id, item.Quantity, pickItem.QuantityForPick - (pickItem.PickedQuantity ?? 0));
						return Critical("CannotPickMoreThanAvailableOnPickList");
					}
				}
			}

			return Ok();
		}

		public EntityValidationResult ValidateBeforeGetAvailableItems(string deviceId, string pickListId, string[] definitionIds)
		{
			// Filtered check: only active, unexpired lists usable on this device pass.
			var validationResult = Validate(deviceId, pickListId, true);
			if (validationResult.IsCritical)
			{
				return validationResult;
			}
			var customerId = Thread.CurrentPrincipal.GetCustomerId();
			var pickList = _pickListRepository
				.Get()
				.Include(x => x.CARelations)
				.FirstOrDefault(x => x.Id == pickListId);

			// The levels checked later come from the device's active cost allocation set.
			var setId = _deviceViewService.GetActiveCASet(deviceId);

			definitionIds = definitionIds ?? new string[0];

			// One query per id, in the same order; an unknown id yields null.
			var definitionEntities = definitionIds.Select(id => _costAllocationDefinitionRepository.Get().Include(x => x.Level).FirstOrDefault(x => x.Id == id)).ToArray();

			for (int i = 0; i < definitionEntities.Length; i++)
			{
				// A null entity has a null Id, so it never matches its requested id.
				if (definitionEntities[i]?.Id != definitionIds[i])
				{
					StockEventSource.DailyUseInstanceLog.NonExistentCostAllocationDefinition(definitionIds[i]);
					return Critical("NonExistentCostAllocationDefinition");
				}


				// Every requested definition must sit on a Hierarchy level.
				if (definitionEntities[i]?.Level?.Type != CostAllocationValueType.Hierarchy)
				{
					StockEventSource.DailyUseInstanceLog.NonHierarchyStepIsNotValid(customerId, definitionIds[i], deviceId);
					return Critical("InvalidCostAllocationStepTypeHierarchyExpected");
				}
			}

			// The indexer used below throws if a list relation points to a level outside this set.
			var caLevels =
				_costAllocationLevelRepository
					.Get()
					.Where(x => x.SetId == setId)
					.ToDictionary(x => x.Id);

			// The list's steps are compared in Order. Non-hierarchy levels are skipped, so
			// requested ids must match the hierarchy steps in both count and order.
			var pickListDefinitions = pickList.CARelations
				.OrderBy(x => x.Order)
				.ToArray()
				.Where(x => caLevels[x.CALevelId].Type == CostAllocationValueType.Hierarchy)
				.Select(x => x.CADefinitionId);

			// A list with no hierarchy steps accepts any requested ids, including none.
			if (pickListDefinitions != null && pickListDefinitions.Any() && !pickListDefinitions.SequenceEqual(definitionIds))
			{
				StockEventSource.DailyUseInstanceLog.NonMatchingCostAllocationSteps(customerId, deviceId, 
					pickList.ToString(), string.Join(", ", pickListDefinitions), string.Join(", ", definitionIds));
				return Critical("NonMatchingCostAllocationSteps");
			}

			return Ok();
		}

		public EntityValidationResult ValidateBeforeGetSummary(string deviceId, string pickListId)
		{
			var validationResult = Validate(deviceId, pickListId, false);
			if (validationResult.IsCritical)
				return validationResult;

			var customerId = Thread.CurrentPrincipal.GetCustomerId();
			// Validate already confirmed the list exists, so Single does not throw for a missing
			// row.
			var pickList = _pickListRepository.Get().Single(x => x.Id == pickListId);

			// A summary needs at least one item on the list.
			if (pickList.ItemRelations == null || pickList.ItemRelations.Count() == 0)
			{
				StockEventSource.DailyUseInstanceLog.PickListItemRelationsNotSet(customerId, pickListId);
				return Critical("PickListItemRelationsNotSet");
			}

			return Ok();
		}

		public EntityValidationResult ValidateBeforePickFromList(string deviceId, string pickListId, string transactionId, IReadOnlyCollection<Pick> picks)
		{
			var invalidResult = Validate(deviceId, pickListId, false);
			if (invalidResult.IsCritical)
				return invalidResult;

			var customerId = Thread.CurrentPrincipal.GetCustomerId();
			var pickList = _pickListRepository.Get()
				.Include(x => x.ItemRelations)
				.Include(x => x.CARelations)
				.FirstOrDefault(x => x.Id == pickListId);

			// Expected steps cover every level in Order; a relation without a definition is
			// compared by its Value.
			var definitionIdsForValidation =
				pickList
					.CARelations
					.OrderBy(x => x.Order)
					.Select(x => x.CADefinitionId ?? x.Value)
					.ToArray();

			var pickListItemsHashSet = new HashSet<string>(pickList.ItemRelations.Select(x => x.ItemId));

			foreach (var pick in picks)
			{
				if (!pickListItemsHashSet.Contains(pick.ItemId))
				{
					StockEventSource.DailyUseInstanceLog.ItemNotFoundOnThePickList(customerId, deviceId, pickList.ToString(), pick.ItemId);
					return Critical("ItemNotFoundOnPickList");
				}

				// Selections map the same way, DefinitionId when set and otherwise Value, so
				// free-value steps compare by value. Null selections become empty, which fails
				// whenever the list has steps.
				var selectedDefinitionIds = pick.SelectedCostAllocations?.Select(x => string.IsNullOrEmpty(x.DefinitionId) ? x.Value : x.DefinitionId).ToArray()
					?? new string[0];

				// Each pick must carry all steps in the list's order, not only the hierarchy ones.
				if (definitionIdsForValidation != null && definitionIdsForValidation.Any() && 
					!definitionIdsForValidation.SequenceEqual(selectedDefinitionIds))
				{
					StockEventSource.DailyUseInstanceLog.NonMatchingCostAllocationSteps(customerId, deviceId,
						pickList.ToString(), string.Join(", ", definitionIdsForValidation), string.Join(", ", selectedDefinitionIds));
					return Critical("NonMatchingCostAllocationSteps");
				}
			}

			// Quantities are summed per item, and each pick is validated with the total: picks of
			// 3 and 2 for one item are each checked with 5.
			foreach (var pickGroup in picks.GroupBy(p => p.ItemId))
			{
				var quantity = pickGroup.Sum(i => i.Quantity);

				foreach (var pick in pickGroup)
				{
					// The first critical result from pick validation is returned as it is.
					var validateBeforeAddResult = _pickValidationService.ValidateBeforeAdd(deviceId, pick, quantity, transactionId);

					if (validateBeforeAddResult.IsCritical)
					{
						return validateBeforeAddResult;
					}
				}
			}

			return Ok();
		}
	}
}
