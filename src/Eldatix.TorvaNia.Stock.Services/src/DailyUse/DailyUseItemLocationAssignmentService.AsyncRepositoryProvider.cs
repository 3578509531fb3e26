/*
 * Manages the links between daily-use items and stock locations. It reads assignments and marks
 * those that need synchronization, and it creates assignments from a location's defaults. It
 * deletes assignments, locking an item that would be left without any, and it works out which
 * items or locations are eligible by merging daily-use assignments with item location assignments.
 * Every method goes through the shared Repository and reads the class-level RaiseChangeEvents,
 * SettingsService, UplinkRole and ManufacturingMode. Methods that add or delete call Save
 * themselves, but GetForItem, GetForLocation and DeleteForAssignments do not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
	public partial class DailyUseItemLocationAssignmentService : StockEntityService<DailyUseItemLocationAssignment>, IDailyUseItemLocationAssignmentService
	{
		/// <summary>
		/// Loads every assignment of the item read-only and flags those that need synchronization.
		/// When change events and the problem-update setting are both on, it also re-evaluates
		/// product problems for them. The flagged assignments are passed to Update, but this method
		/// does not call Save.
		/// </summary>
		public async Task<IEnumerable<DailyUseItemLocationAssignment>> GetForItem(string itemId, CancellationToken token)
		{
			var assignments = await Repository.Provide<IDailyUseItemLocationAssignmentRepository>().GetByColumn(a => a.ItemId, itemId, DataLockMode.ReadOnly, token);

			// Without an uplink, only assignments already pending are re-flagged. With an uplink,
			// an assignment is flagged when its linked version differs from its own version, for
			// example LinkedEntityVersion 4 against Version 5.
			foreach (var assignment in assignments.Where(a => (UplinkRole == UplinkRole.None && a.PendingSynchronization) || (UplinkRole != UplinkRole.None && a.LinkedEntityVersion != a.Version)))
			{
				// Setting QuantityModified together with PendingSynchronization marks the quantity
				// as changed, not just the record.
				assignment.PendingSynchronization = true;
				assignment.QuantityModified = true;
				Repository.Provide<IDailyUseItemLocationAssignmentRepository>().Update(assignment);
			}

			// Problem detection runs only when events are raised, so a caller that turns
			// RaiseChangeEvents off gets the assignments without any problem re-evaluation.
			if (RaiseChangeEvents && SettingsService.BooleanValue(StockSettings.UpdateProblemsOnStockLevelChange))
			{
				var items = await Repository.Provide<IDailyUseItemLocationAssignmentRepository>().ResolveRelationship(assignments, s => s.Item, DataLockMode.ReadOnly, token);

				var configurations = await Repository.Provide<IDailyUseConfigurationRepository>().DefaultIfEmpty(token);

				// Problem stock rows are read with an exclusive lock because DetectProblemChanges
				// may change them. Only rows whose AssignmentId belongs to one of the loaded
				// assignments are fetched.
				var productProblemStock = await Repository.Provide<IDailyUseProductProblemStockRepository>().GetWhere(p => assignments.Select(a => a.Id).Contains(p.AssignmentId), DataLockMode.Exclusive, token);

				foreach (var item in items)
				{
					// Each assignment is checked only with the problem stock rows that carry its
					// own Id.
					foreach (var assignment in assignments.Where(a => a.ItemId == item.Id))
						configurations.DetectProblemChanges(assignment, productProblemStock.Where(p => p.AssignmentId == assignment.Id));
				}
			}

			return assignments;
		}

		/// <summary>
		/// Does the same synchronization flagging as GetForItem, keyed by location, but never runs
		/// problem detection and does not call Save.
		/// </summary>
		public async Task<IEnumerable<DailyUseItemLocationAssignment>> GetForLocation(string locationId, CancellationToken token)
		{
			var assignments = await Repository.Provide<IDailyUseItemLocationAssignmentRepository>().GetByColumn(a => a.LocationId, locationId, DataLockMode.ReadOnly, token);

			foreach (var assignment in assignments.Where(a => (UplinkRole == UplinkRole.None && a.PendingSynchronization) || (UplinkRole != UplinkRole.None && a.LinkedEntityVersion != a.Version)))
			{
				assignment.PendingSynchronization = true;
				assignment.QuantityModified = true;
				Repository.Provide<IDailyUseItemLocationAssignmentRepository>().Update(assignment);
			}

			return assignments;
		}

		/// <summary>
		/// Ensures that an assignment exists between the item and the location. A new one takes the
		/// location's default rule and maximum, and an existing one only has its maximum raised
		/// when the default is higher.
		/// </summary>
		public async Task UpdateForItemLocationWithDefaultRules(string itemId, string locationId, ChangeReason changeReason, CancellationToken token)
		{
			DailyUseStockLocation location;

			// Returns early for a null location id, a production line point, or a location with no
			// LinkedEntityVersion. In those cases nothing is created and the item is not locked.
			if (!LocationMayBeAssigned(locationId, out location))
				return;

			// This check runs before any assignment is looked up or added, so an item that has no
			// assignment yet is locked here even when one is created further down.
			if (RaiseChangeEvents && SettingsService.BooleanValue(StockSettings.AllowLockUnassigned))
				await LockItemIfNoAssignments(itemId, token);

			var itemLocationAssignment = await Repository.Provide<IDailyUseItemLocationAssignmentRepository>().FindBy(a => a.ItemId == itemId && a.LocationId == locationId,
				DataLockMode.ReadOnly, token);

			if (itemLocationAssignment == null)
			{
				var item = await Repository.Provide<IDailyUseItemRepository>().Get(itemId, DataLockMode.ReadOnly, token);

				itemLocationAssignment = new DailyUseItemLocationAssignment
				{
					ItemId = itemId,
					LocationId = locationId,
					Rule = location.DefaultAssignmentRule,
					MaxQuantity = location.DefaultMaxQuantity,
					ChangeReason = changeReason
				};

				Repository.Provide<IDailyUseItemLocationAssignmentRepository>().Add(itemLocationAssignment);

				// Saving before the notification means the notification is only sent once the new
				// assignment has been persisted without an exception.
				await Save(token);

				if (RaiseChangeEvents)
					await Repository.Provide<IDailyUseNotificationService>().ItemAssignedToLocation(itemId, locationId, MaterialInformation.Compose(item), location.Description, token);
			}
			else
			{
				// The maximum only ever grows: default 10 over current 6 sets it to 10, while
				// default 5 over current 6 leaves it unchanged.
				var quantityChanged = location.DefaultMaxQuantity > itemLocationAssignment.MaxQuantity;

				if (quantityChanged)
				{
					itemLocationAssignment.MaxQuantity = location.DefaultMaxQuantity;
					itemLocationAssignment.QuantityModified = true;
					Repository.Provide<IDailyUseItemLocationAssignmentRepository>().Update(itemLocationAssignment);

					await Save(token);
				}
				else if (RaiseChangeEvents && SettingsService.BooleanValue(StockSettings.UpdateConnectedEntitiesChangeTimeStatusOnDefaultRuleEvent))
				{
					// The record is passed to Update with no field changed, and then saved. This
					// branch is controlled only by the change-time setting.
					Repository.Provide<IDailyUseItemLocationAssignmentRepository>().Update(itemLocationAssignment);

					await Save(token);
				}
			}
		}

		/// <summary>
		/// When the setting is on, creates one assignment per default-assignable location using
		/// that location's rule and maximum. The new assignments are saved in a single Save call.
		/// </summary>
		public async Task UpdateForItem(string itemId, ChangeReason changeReason, CancellationToken token)
		{
			if (RaiseChangeEvents && SettingsService.BooleanValue(StockSettings.AllowLockUnassigned))
				await LockItemIfNoAssignments(itemId, token);

			if (SettingsService.BooleanValue(StockSettings.AssignAllLocationsToNewItem))
			{
				var locations = await GetDefaultAssignableLocations(token);

				// ToList materializes the assignments once, so the same instances are added and no
				// second set is built when the sequence is reused.
				var assignments = locations.Select(l => new DailyUseItemLocationAssignment
				{
					ItemId = itemId,
					LocationId = l.Id,
					Rule = l.DefaultAssignmentRule,
					MaxQuantity = l.DefaultMaxQuantity,
					ChangeReason = changeReason
				}).ToList();

				foreach (var a in assignments)
					Repository.Provide<IDailyUseItemLocationAssignmentRepository>().Add(a);

				// With no default-assignable locations, nothing is added but Save still runs, and
				// the notification is sent with an empty description list.
				await Save(token);

				if (RaiseChangeEvents)
				{
					var item = await Repository.Provide<IDailyUseItemRepository>().Get(itemId, DataLockMode.ReadOnly, token);

					await Repository.Provide<IDailyUseNotificationService>().ItemAssignedToLocations(itemId, MaterialInformation.Compose(item), locations.Select(l => l.Description), token);
				}
			}
		}

		public async Task DeleteForLocation(string locationId, CancellationToken token)
		{
			// The assignments are loaded with an exclusive lock because they are about to be
			// deleted.
			var assignments = await Repository.Provide<IDailyUseItemLocationAssignmentRepository>().GetWhere(a => a.LocationId == locationId, DataLockMode.Exclusive, token);

			// Passes false as the second argument, whereas the item-based deletes pass
			// !ManufacturingMode.
			DeleteForItem(assignments.Select(a => a.Id).ToList(), false);

			await Save(token);
		}
		/// <summary>
		/// Removes the given assignments and their restocking tasks without calling Save.
		/// </summary>
		public void DeleteForAssignments(IEnumerable<DailyUseItemLocationAssignment> assignments)
		{
			// Ids are captured before the loop, so the input sequence is enumerated once for the
			// ids and once for the task deletion.
			var ids = assignments.Select(a => a.Id).ToList();

			foreach (var assignment in assignments)
				Repository.Provide<IDailyUseTaskService>().DeleteRelatedTasks<ItemRestockingTask>(assignment);

			DeleteForItem(ids, requestTasksAlso: !ManufacturingMode);
		}

		/// <summary>
		/// Deletes every assignment of the item and saves. When change events are on and at least
		/// one assignment existed, it first locks the item with the NoAssignments reason.
		/// </summary>
		public async Task DeleteForItem(string itemId, CancellationToken token)
		{
			var assignments = await Repository.Provide<IDailyUseItemLocationAssignmentRepository>().GetByColumn(a => a.ItemId, itemId, DataLockMode.Exclusive, token);

			if (RaiseChangeEvents && assignments.Any())
			{
				var item = await Repository.Provide<IDailyUseItemRepository>().Get(itemId, DataLockMode.Exclusive, token);

				// Update is skipped if the item is already locked, but the ItemLocked notification
				// below is sent either way.
				if (!item.IsLocked)
				{
					item.IsLocked = true;
					Repository.Provide<IDailyUseItemRepository>().Update(item);
				}

				await Repository.Provide<IDailyUseNotificationService>().ItemLocked(itemId, MaterialInformation.Compose(item), LockReasons.NoAssignments, token);
			}

			DeleteForItem(assignments.Select(a => a.Id).ToList(), requestTasksAlso: !ManufacturingMode);

			await Save(token);
		}

		/// <summary>
		/// Returns assignments whose LockedCount is at or below minimumQuantity and whose rule asks
		/// to be shown at that threshold. A minimum of 3 includes a LockedCount of 3 and excludes a
		/// LockedCount of 4.
		/// </summary>
		public async Task<IEnumerable<DailyUseItemLocationAssignment>> GetWithMinimumCount(int minimumQuantity, CancellationToken token)
		{
			// In manufacturing mode only lot-tracked items qualify; otherwise only items without
			// lot tracking qualify.
			var items = await Repository.Provide<IDailyUseItemRepository>().GetWhere(item => ((item.Trackings & ItemTrackingTypes.Lot) != ItemTrackingTypes.None) == ManufacturingMode, DataLockMode.ReadOnly, token);

			var assignments = await Repository.Provide<IDailyUseItemLocationAssignmentRepository>().GetWhere(
				a => a.LockedCount <= minimumQuantity &&
					a.Rule == LocationAssignmentRule.ShowWhenBelowOrEqualMinimumQuantity &&
					items.Any(i => i.Id == a.ItemId),
				DataLockMode.ReadOnly, token);

			return assignments;
		}

		/// <summary>
		/// Returns the items that can appear for a location. When assign-all-to-new-location is on,
		/// that is every item matching the current manufacturing mode; otherwise it is derived from
		/// non-ShowNever assignments.
		/// </summary>
		public async Task<IEnumerable<Item>> GetEligibleItems(string locationId, CancellationToken token)
		{
			if (SettingsService.BooleanValue(StockSettings.AssignAllLocationsToNewLocation))
				return await Repository.Provide<IDailyUseItemRepository>().GetWhere(i => ((i.Trackings & ItemTrackingTypes.Lot) != ItemTrackingTypes.None) == ManufacturingMode, DataLockMode.Exclusive, token);

			var locations = await Repository.Provide<IDailyUseStockLocationRepository>().GetAssignableAndUnassigned(DataLockMode.ReadOnly, token);

			// SingleOrDefault throws if the repository returns more than one location with this
			// id.
			var currentLocation = locations.SingleOrDefault(l => l.Id == locationId);

			var currentLocationIsAssigned = currentLocation != null;

			var unassignedLocationCount = locations.Count(loc => loc.IsUnassignedLocation);

			var relevantLocationIds = locationId.YieldSingle().Concat(unassignedLocationCount.YieldSingle(u => null));

			// If the location is among the assignable ones, assignments at any non-ShowNever
			// location count. Otherwise only the ids in relevantLocationIds are used.
			var eligibleLocationIds = currentLocationIsAssigned
				? locations.Where(loc => loc.DefaultAssignmentRule != LocationAssignmentRule.ShowNever).Select(l => l.Id)
				: relevantLocationIds;

			var assignments = await Repository.Provide<IDailyUseItemLocationAssignmentRepository>().GetWhere(a => a.Rule != LocationAssignmentRule.ShowNever &&
				 (a.LocationId == null || eligibleLocationIds.Contains(a.LocationId)), DataLockMode.ReadOnly, token);

			// Keeps one assignment per item. A pending one wins, then the highest OrderVersion,
			// then the highest Type. The item is then dropped when the winner is deleted.
			var assignmentPairs = assignments.GroupBy(a => a.ItemId)
				.Select(g => g.OrderByDescending(a => a.PendingSynchronization).ThenByDescending(a => a.OrderVersion).ThenByDescending(a => a.Type).FirstOrDefault())
				.Where(assignment => !assignment.IsDeleted)
				.ToPairings(a => a.ItemId);

			// When no current assignment remains, this falls back to the mode-matching items that
			// are still pending synchronization.
			if (!assignmentPairs.Any())
			{
				var allItems = await Repository.Provide<IDailyUseItemRepository>().GetWhere(item => ((item.Trackings & ItemTrackingTypes.Lot) != ItemTrackingTypes.None) == ManufacturingMode, DataLockMode.Exclusive, token);

				return allItems.Where(i => i.PendingSynchronization).ToList();
			}

			var items = assignmentPairs.Where(x =>
			{
				// A pairing is kept when at least one loaded location qualifies. That is either
				// any ShowWhenSelectingItems location while the current location is assignable, or
				// the assignment's own location, or an unassigned assignment with no location.
				var locationsForItem = locations.Where(loc => (currentLocationIsAssigned && loc.DefaultAssignmentRule == LocationAssignmentRule.ShowWhenSelectingItems) ||
					x.items.Any(i => i.Id == x.assignment.ItemId && ((x.assignment.LocationId == null && x.assignment.IsUnassigned()) || x.assignment.LocationId == loc.Id))).Select(a => a.Id);

				return locationsForItem.Any();
			}).ToList();

			return items;
		}

		/// <summary>
		/// Works out where the item is stocked by merging its daily-use assignments with its item
		/// location assignments. It keeps the single current assignment and adds serial-number
		/// counts to its quantity.
		/// </summary>
		public async Task<IEnumerable<EligibleLocationForItem>> GetEligibleLocations(string itemId, CancellationToken token)
		{
			var stockLocations = await Repository.Provide<IDailyUseStockLocationRepository>().GetAssignableAndUnassigned(DataLockMode.ReadOnly, token);

			var dailyUseAssignments = await Repository.Provide<IDailyUseItemLocationAssignmentRepository>().GetWhere(
				a => a.ItemId == itemId && a.Rule != LocationAssignmentRule.ShowNever,
				DataLockMode.ReadOnly, token);

			var itemLocationAssignments = await Repository.Provide<IItemLocationAssignmentRepository>().GetWhere(
				a => a.ItemId == itemId && a.Rule != LocationAssignmentRule.ShowNever,
				DataLockMode.ReadOnly, token);

			// Quantities from serial-number and lot tracking are combined into one
			// ItemLocationQuantity list, which is used to override the quantities of item location
			// assignments.
			var assignmentQuantities = Repository.Provide<IDailyUseItemSerialNumberQuantitiesRepository>().GetAllForItems(itemId.YieldSingle(), token)
				.Concat<ItemLocationQuantity>(Repository.Provide<IDailyUseItemLotQuantitiesRepository>().GetAllForItems(itemId.YieldSingle(), token))
				.ToList();

			// Both projections declare the same property names, types and order, so C# gives them
			// one anonymous type, which Concat requires. Type 1 marks daily-use rows and Type 0
			// marks item location rows.
			var assignments = dailyUseAssignments
				.Select(assignment => new
				{
					assignment.Id,
					assignment.Quantity,
					assignment.MaxQuantity,
					assignment.Rule,
					assignment.LotNumber,
					assignment.LocationId,
					assignment.ItemId,
					assignment.IsDeleted,
					assignment.PendingSynchronization,
					OrderVersion = assignment.LinkedEntityVersion,
					Type = 1
				})
				.Concat(
					from assignment in itemLocationAssignments
					join quantity in assignmentQuantities
						on new { assignment.Id, assignment.Version } equals new { Id = quantity.ItemLocationAssignmentId, Version = quantity.LinkedEntityVersion } into quantities
					from quantity in quantities.DefaultIfEmpty()
					select new
					{
						// This is a left join on Id and Version. Without a matching quantity
						// record the assignment's own Quantity is kept, and an assignment that
						// matches two records produces two rows.
						assignment.Id,
						Quantity = quantity?.Quantity ?? assignment.Quantity,
						assignment.MaxQuantity,
						assignment.Rule,
						assignment.LotNumber,
						assignment.LocationId,
						assignment.ItemId,
						assignment.IsDeleted,
						PendingSynchronization = false,
						OrderVersion = assignment.Version,
						Type = 0
					})
				.ToList();

			// Every row was filtered to this itemId, so this list holds at most that one id.
			var itemIds = assignments.Select(x => x.ItemId).Distinct().ToList();

			var assignedItems = await Repository.Provide<IDailyUseItemRepository>().GetWhere(i => itemIds.Contains(i.Id), DataLockMode.ReadOnly, token);

			var assignmentsByItem = assignments.GroupBy(x => x.ItemId);

			var serialNumbers = await Repository.Provide<IDailyUseModificationRepository>()
				.GetSerialNumbersAssignedToLocations(assignments.Select(item => item.Id), DataLockMode.ReadOnly, token);

			// Because all rows share one ItemId there is a single group, so at most one assignment
			// survives. A daily-use row with LinkedEntityVersion 5 loses to an item location row
			// with Version 7 unless it is pending.
			var currentAssignments = assignmentsByItem
				.Select(group => group.OrderByDescending(item => item.PendingSynchronization).ThenByDescending(item => item.OrderVersion).ThenByDescending(item => item.Type).FirstOrDefault())
				.Where(instance => !instance.IsDeleted)
				.ToList();

			// With no surviving assignment, the result is one EligibleLocationForItem carrying
			// only the item's pending-synchronization flag.
			if (!currentAssignments.Any())
			{
				var item = await Repository.Provide<IDailyUseItemRepository>().Get(itemId, DataLockMode.Exclusive, token);

				return new EligibleLocationForItem(item.PendingSynchronization).YieldSingle();
			}

			// The inner joins drop the assignment when its item or its location is not among those
			// loaded. Serial numbers are left-joined, so an assignment quantity of 4 plus an
			// instance count of 2 gives 6.
			var locationResults = (from assignment in currentAssignments
				join item in assignedItems on assignment.ItemId equals item.Id into items
				from item in items
				join location in stockLocations on assignment.LocationId equals location.Id into locations
				from location in locations
				join instance in serialNumbers
					on new { assignment.ItemId, assignment.LocationId } equals new { instance.ItemId, instance.LocationId } into instances
				from instance in instances.DefaultIfEmpty()
				let quantity = assignment.Quantity + (instance?.Count ?? 0)
				let lockedQuantity = instance?.LockedCount ?? 0
				select new EligibleLocationForItem(location.Id, quantity, assignment.MaxQuantity))
				.ToList();

			return locationResults;
		}

		/// <summary>
		/// Builds the same merged current assignment as GetEligibleLocations, but returns full
		/// views with the rule, the inventory and restock dates, the change reason and the locked
		/// count.
		/// </summary>
		public async Task<IEnumerable<EligibleLocationForItemView>> GetEligibleLocationForItemViews(string itemId, CancellationToken token)
		{
			var stockLocations = await Repository.Provide<IDailyUseStockLocationRepository>().GetAssignableAndUnassigned(DataLockMode.ReadOnly, token);

			var dailyUseAssignments = await Repository.Provide<IDailyUseItemLocationAssignmentRepository>().GetWhere(
				a => a.ItemId == itemId && a.Rule != LocationAssignmentRule.ShowNever,
				DataLockMode.ReadOnly, token);

			var itemLocationAssignments = await Repository.Provide<IItemLocationAssignmentRepository>().GetWhere(
				a => a.ItemId == itemId && a.Rule != LocationAssignmentRule.ShowNever,
				DataLockMode.ReadOnly, token);

			var assignmentQuantities = Repository.Provide<IDailyUseItemSerialNumberQuantitiesRepository>().GetAllForItems(itemId.YieldSingle(), token)
				.Concat<ItemLocationQuantity>(Repository.Provide<IDailyUseItemLotQuantitiesRepository>().GetAllForItems(itemId.YieldSingle(), token))
				.ToList();

			var assignments = dailyUseAssignments
				.Select(assignment => new
				{
					assignment.Id,
					assignment.Version,
					assignment.Quantity,
					assignment.MaxQuantity,
					assignment.Rule,
					assignment.ItemId,
					assignment.LocationId,
					assignment.LastInventory,
					assignment.LastRestock,
					assignment.ChangeReason,
					assignment.IsDeleted,
					assignment.LotNumber,
					assignment.PendingSynchronization,
					OrderVersion = assignment.LinkedEntityVersion,
					Type = 1
				})
				.Concat(
					from assignment in itemLocationAssignments
					join quantity in assignmentQuantities
						on new { assignment.Id, assignment.Version } equals new { Id = quantity.ItemLocationAssignmentId, Version = quantity.LinkedEntityVersion } into quantities
					from quantity in quantities.DefaultIfEmpty()
					select new
					{
						// The cast gives ChangeReason the same nullable type as in the daily-use
						// projection, so the two anonymous types still match for Concat.
						assignment.Id,
						assignment.Version,
						Quantity = quantity?.Quantity ?? assignment.Quantity,
						assignment.MaxQuantity,
						assignment.Rule,
						assignment.ItemId,
						assignment.LocationId,
						assignment.LastInventory,
						assignment.LastRestock,
						ChangeReason = (ChangeReason?)assignment.ChangeReason,
						assignment.IsDeleted,
						assignment.LotNumber,
						PendingSynchronization = false,
						OrderVersion = assignment.Version,
						Type = 0
					})
				.ToList();

			var itemIds = assignments.Select(x => x.ItemId).Distinct().ToList();

			var assignedItems = await Repository.Provide<IDailyUseItemRepository>().GetWhere(i => itemIds.Contains(i.Id), DataLockMode.ReadOnly, token);

			var serialNumbers = await Repository.Provide<IDailyUseModificationRepository>()
				.GetSerialNumbersAssignedToLocations(assignments.Select(item => item.Id), DataLockMode.ReadOnly, token);

			var currentAssignments = assignments.GroupBy(x => x.ItemId)
				.Select(group => group.OrderByDescending(item => item.PendingSynchronization).ThenByDescending(item => item.OrderVersion).ThenByDescending(item => item.Type).FirstOrDefault())
				.Where(instance => !instance.IsDeleted)
				.ToList();

			// Without a current assignment, every assignable or unassigned location is offered
			// with its default maximum and the minimum-quantity rule. The pending flag falls back
			// to true when the item is null.
			if (!currentAssignments.Any())
			{
				var item = await Repository.Provide<IDailyUseItemRepository>().Get(itemId, DataLockMode.Exclusive, token);

				return stockLocations.Select(l => new EligibleLocationForItemView
				{
					LocationId = l.Id,
					MaxQuantity = l.DefaultMaxQuantity,
					AssignmentRule = LocationAssignmentRule.ShowWhenBelowOrEqualMinimumQuantity,
					LastInventory = null,
					PendingSynchronization = item?.PendingSynchronization ?? true
				});
			}

			// The LockedCount comes from the matching serial-number instance and is 0 when there
			// is none. Quantity adds the instance count to the assignment quantity.
			var locationsWithAssignment = (from assignment in currentAssignments
				join item in assignedItems on assignment.ItemId equals item.Id into items
				from item in items
				join location in stockLocations on assignment.LocationId equals location.Id into locations
				from location in locations
				join instance in serialNumbers
					on new { assignment.ItemId, assignment.LocationId } equals new { instance.ItemId, instance.LocationId } into instances
				from instance in instances.DefaultIfEmpty()
				let quantity = assignment.Quantity + (instance?.Count ?? 0)
				let lockedQuantity = instance?.LockedCount ?? 0
				select new EligibleLocationForItemView
				{
					LocationId = location.Id,
					Quantity = quantity,
					MaxQuantity = assignment.MaxQuantity,
					AssignmentRule = assignment.Rule,
					LastInventory = assignment.LastInventory,
					LastReplenishment = assignment.LastRestock,
					ChangeReason = assignment.ChangeReason,
					PendingSynchronization = assignment.PendingSynchronization,
					LockedCount = lockedQuantity
				}).ToList();

			return locationsWithAssignment;
		}

		/// <summary>
		/// Reports whether a location can take a default assignment and outputs the loaded location
		/// for the caller's defaults. The location is null when false is returned for a null id.
		/// </summary>
		bool LocationMayBeAssigned(string locationId, out DailyUseStockLocation location)
		{
			if (locationId == null)
			{
				location = null;
				return false;
			}

			location = Repository.Provide<IDailyUseStockLocationRepository>().Get(locationId, DataLockMode.ReadOnly);

			// These are the same criteria as GetDefaultAssignableLocations, except that the
			// ShowNever rule is not checked here.
			return !location.ProductionLinePoint && location.LinkedEntityVersion != null;
		}

		/// <summary>
		/// Selects the locations that receive an assignment for a new item: not production line
		/// points, linked, and not ShowNever by default.
		/// </summary>
		Task<List<DailyUseStockLocation>> GetDefaultAssignableLocations(CancellationToken token)
		{
			return Repository.Provide<IDailyUseStockLocationRepository>().GetWhere(l => !l.ProductionLinePoint && l.LinkedEntityVersion != null && l.DefaultAssignmentRule != LocationAssignmentRule.ShowNever, DataLockMode.ReadOnly, token);
		}

		/// <summary>
		/// Locks the item and sends a NoAssignments notification when it has no assignments at all.
		/// The assignments are read exclusively before the item is updated.
		/// </summary>
		async Task LockItemIfNoAssignments(string itemId, CancellationToken token)
		{
			var assignments = await Repository.Provide<IDailyUseItemLocationAssignmentRepository>().GetByColumn(a => a.ItemId, itemId, DataLockMode.Exclusive, token);

			if (!assignments.Any())
			{
				var item = await Repository.Provide<IDailyUseItemRepository>().Get(itemId, DataLockMode.Exclusive, token);

				if (!item.IsLocked)
				{
					item.IsLocked = true;
					Repository.Provide<IDailyUseItemRepository>().Update(item);
				}

				// The notification is sent whether or not the item was already locked, and it is
				// awaited without a Save in this method.
				await Repository.Provide<IDailyUseNotificationService>().ItemLocked(itemId, MaterialInformation.Compose(item), LockReasons.NoAssignments, token);
			}
		}
	}
}
