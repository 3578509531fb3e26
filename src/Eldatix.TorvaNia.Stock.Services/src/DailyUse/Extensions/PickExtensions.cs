/*
 * Turns a pick into a UsageCostEvent priced by the item's usage-cost structure, and builds cost
 * allocation paths from a pick's allocation steps. Both CreateUsageCostEvent overloads price the
 * pick through GetPrice before anything else and return null when no price applies, so callers
 * must handle a null event. After the event is filled, fixed item and user fields are set, the
 * service vendor helper updates the event, and the pick's cost allocations are copied onto it. The
 * two path builders sort allocation steps by Order so that steps line up level by level.
 */
namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;

	using Eldatix.TorvaNia.Domain.Model;
	using Eldatix.TorvaNia.Events.Contracts;
	using Eldatix.TorvaNia.Events.Contracts.DailyUse;
	using Eldatix.TorvaNia.Security;
	using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
	using Eldatix.TorvaNia.Stock.DailyUse;
	using Eldatix.TorvaNia.Stock.Extensions;
	using Eldatix.TorvaNia.Stock.Lookups;
	using Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers;
	using Eldatix.TorvaNia.Stock.Services.Extensions;

	public static class PickExtensions
	{
		/// <summary>
		/// Takes the item from the device assignment view; the overload below takes device and item
		/// separately and calls a different FillEvent overload.
		/// </summary>
		public static UsageCostEvent CreateUsageCostEvent(
			this Pick pick,
			ItemDeviceAssignmentView itemDeviceAssignment,
			ItemLocationAssignmentView locationAssignmentView,
			SerializedItemInstanceView serializedItemInstance,
			SettingsView settings,
			VendorSettings vendorSettings,
			VendorSettings serviceVendorSettings,
			IReadOnlyDictionary<string, CustomFieldView> customFields,
			ICollection<CustomFieldValueView> itemSfiCustomFieldValues)
		{
			// The price is worked out first, so that no event is built when the pick carries no
			// charge.
			decimal? usageCost = GetPrice(pick,
				itemDeviceAssignment.Item,
				locationAssignmentView?.Rule,
				serializedItemInstance?.InstanceStatus,
				vendorSettings);

			// A null price means no event: the Hourly structure, a Total cost with no Cost set, or
			// an Instance pick whose status and rule match no case.
			if (usageCost == null)
			{
                return null;
			}

			var usageCostEvent = new UsageCostEvent().FillEvent(
				pick,
				EventType.UseItem,
				itemDeviceAssignment,
				locationAssignmentView,
				null,
				vendorSettings,
				settings,
				customFields,
				itemSfiCustomFieldValues);
			
			usageCostEvent.UsageCost = usageCost.Value;
			usageCostEvent.ItemType = (int)itemDeviceAssignment.Item.Type;
			usageCostEvent.ManufacturerId = itemDeviceAssignment.Item.ManufacturerItem?.ManufacturerId;
			// Records the role of the principal on the current thread, so it depends on the
			// caller's thread identity.
			usageCostEvent.UserGroupName = Thread.CurrentPrincipal.GetRole();

			// Runs after the item fields are set, and before cost allocations are attached.
			ServiceVendorHelper.Update(usageCostEvent, itemDeviceAssignment.Item, serviceVendorSettings);

			// Returns what FillCostAllocations gives back, not the local usageCostEvent itself.
			return usageCostEvent.FillCostAllocations(pick.CostAllocations);
		}

		public static UsageCostEvent CreateUsageCostEvent(
			this Pick pick,
			Device device,
			Item item,
			ItemLocationAssignmentView locationAssignmentView,
			SerializedItemInstanceView serializedItemInstance,
			SettingsView settings,
			VendorSettings vendorSettings,
			VendorSettings serviceVendorSettings,
			IReadOnlyDictionary<string, CustomFieldView> customFields,
			ICollection<CustomFieldValueView> itemSfiCustomFieldValues)
		{
			decimal? usageCost = GetPrice(pick,
				item,
				locationAssignmentView?.Rule,
				serializedItemInstance?.InstanceStatus,
				vendorSettings);

			if (usageCost == null)
			{
				return null;
			}

			var usageCostEvent = new UsageCostEvent().FillEvent(
				pick,
				EventType.UseItem,
				device,
				item,
				customFields,
				itemSfiCustomFieldValues,
				locationAssignmentView,
				null,
				vendorSettings,
				settings);

			usageCostEvent.UsageCost = usageCost.Value;
			usageCostEvent.ItemType = (int)item.Type;
			usageCostEvent.ManufacturerId = item.ManufacturerItem?.ManufacturerId;
			usageCostEvent.UserGroupName = Thread.CurrentPrincipal.GetRole();

			ServiceVendorHelper.Update(usageCostEvent, item, serviceVendorSettings);

			return usageCostEvent.FillCostAllocations(pick.CostAllocations);
		}

		/// <summary>
		/// Charges per pick quantity. With Quantity 3, Percentage Cost 20 and a price per unit of
		/// 10, the result is 3 * (20 / 100) * 10 = 6.
		/// </summary>
		private static decimal? GetPrice(Pick pick,
			Item item,
			LocationAssignmentRule? rule,
			SerializedInstanceStatus? instanceStatus,
			VendorSettings vendorSettings)
		{
			decimal? usageCost;
			// StandardCost wins when set; otherwise the per-dispense price under the vendor
			// currency ratio is used; otherwise 0.
			var pricePerUnit = item.StandardCost ?? item.GetPricePerDispenseUnit(
				vendorSettings?.CurrencyRationFrom,
				vendorSettings?.CurrencyRationTo) ?? 0;

			switch (item.UsageCost?.Structure)
			{
				case UsageCostStructure.Hourly:
					// Hourly items are not charged at pick time; ReturnExtensions charges them
					// when the item is returned.
					usageCost = null;
					break;
				case UsageCostStructure.Total:
					// A null Cost makes the product null, so no event is created.
					usageCost = pick.Quantity * item.UsageCost.Cost;
					break;
				case UsageCostStructure.Percentage:
					// A null percentage counts as 100, so the full price per unit is charged.
					usageCost = pick.Quantity * ((item.UsageCost.Cost ?? 100) / 100) * pricePerUnit;
					break;
				case UsageCostStructure.Instance:
					// Status and rule are tested in this order, so a match on an earlier pair
					// wins. Here the per-dispense price is used even when StandardCost is set.
					if (instanceStatus == SerializedInstanceStatus.NotInCalibration ||
					    rule == LocationAssignmentRule.SerializedInstanceIssue)
					{
						usageCost = pick.Quantity * (item.GetPricePerDispenseUnit(
							                             vendorSettings?.CurrencyRationFrom,
							                             vendorSettings?.CurrencyRationTo) ?? 0);
					}
					else if (instanceStatus == SerializedInstanceStatus.InCalibration ||
					         rule == LocationAssignmentRule.SerializedInstanceReceipt)
					{
						usageCost = Decimal.Zero;
					}
					else if (instanceStatus == SerializedInstanceStatus.ServiceNeeded ||
					         rule == LocationAssignmentRule.SerializedInstanceDestroy)
					{
						// A missing service calibration price charges 0, not null.
						usageCost = pick.Quantity * (item.ServiceCalibration?.Price ?? 0);
					}
					else
					{
						usageCost = null;
					}
					break;
				// Also covers an item with no UsageCost at all, since the switch value is then
				// null.
				default:
					usageCost = pick.Quantity * pricePerUnit;
					break;
			}

			return usageCost;
		}

		/// <summary>
		/// Builds one path per group from the first pick's allocations only. Picks in the same
		/// group are taken to share the same steps.
		/// </summary>
		public static IEnumerable<CostAllocationPath> CreateCostAllocationsPaths(
			this IEnumerable<IGrouping<string, Pick>> picksByCostAllocationKey)
		{
			var physicalIndex = Int32.MaxValue;

			// Each step's IsPhysical comes out equal to its source flag, while physicalIndex is
			// left holding the index of the last physical step seen. The sort key reads the step
			// at physicalIndex: its DefinitionValue, or its Value when that is null. It is null
			// when the path is shorter than that index.
			return picksByCostAllocationKey
				.Select(group => new CostAllocationPath
				{
					Id = group.Key,
					Steps = group.First().CostAllocations
						.OrderBy(step => step.Order)
						.Select((step, index) => new CostAllocationPathStep
						{
							LevelId = step.LevelId,
							LevelName = step.LevelName,
							DefinitionId = step.DefinitionId,
							DefinitionValue = step.DefinitionValue,
							IsPhysical = (physicalIndex = step.IsPhysical ? index : (index == 0 ? Int32.MaxValue : physicalIndex)) == index,
							Value = step.Value,
							CostCarrier = step.CostCarrier
						})
						.ToArray()
				})
				.OrderBy(path => path.Steps
					.Skip(physicalIndex)
					.FirstOrDefault()
					?.DefinitionValue ?? path.Steps
					.Skip(physicalIndex)
					.FirstOrDefault()
					?.Value);
		}

		/// <summary>
		/// Id comes from GetKey on the same collection. Steps keep their IsPhysical flags and are
		/// ordered by Order.
		/// </summary>
		public static CostAllocationPath CreateCostAllocationPath(this ICollection<PickCostAllocation> costAllocations)
		{
			return new CostAllocationPath
			{
				Id = costAllocations.GetKey(),
				Steps = costAllocations
					.OrderBy(step => step.Order)
					.Select(step => new CostAllocationPathStep
					{
						LevelId = step.LevelId,
						LevelName = step.LevelName,
						DefinitionId = step.DefinitionId,
						DefinitionValue = step.DefinitionValue,
						IsPhysical = step.IsPhysical,
						Value = step.Value,
						CostCarrier = step.CostCarrier
					})
					.ToArray()
			};
		}
	}
}
