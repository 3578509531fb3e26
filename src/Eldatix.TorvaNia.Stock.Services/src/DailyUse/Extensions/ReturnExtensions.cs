/*
 * Converts a return's cost allocation path back into stored allocation rows, and settles usage
 * cost when a picked item comes back. UpdateCostAllocations relies on TransformToStructure, which
 * gives null for a missing or empty path. UpdatePickAndCreateUsageCostEventIfRequired either
 * charges hourly use for the time between pick and return, or builds a negative event that refunds
 * part of the original pick charge through PickExtensions. In every branch it stamps the pick's
 * CreatedIn when that is unset.
 */
namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;

	using Configuration;
	using Domain.Model;
	using Events.Contracts;
	using Events.Contracts.DailyUse;
	using Security;
	using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
	using Eldatix.TorvaNia.Stock.DailyUse;
	using Eldatix.TorvaNia.Stock.Extensions;
	using Eldatix.TorvaNia.Stock.Lookups;

	using Helpers;

	using Services.Extensions;

	internal static class ReturnExtensions
	{
		/// <summary>
		/// Returns null, not an empty collection, when there is nothing to convert.
		/// </summary>
		public static ICollection<T> TransformToStructure<T>(this CostAllocationPath path)
			where T : CostAllocationStructureStep, new()
		{
			if (path?.Steps == null || !path.Steps.Any())
			{
				return null;
			}

			return path.Steps
				.Select((step, index) =>
				{
					// Each row gets a new Id, and its Order is its position in Steps counted from
					// 0, not the step's original order value.
					var costAllocation = new T
					{
						Id = Guid.NewGuid().ToString(),
						Order = (byte)index,
						LevelId = step.LevelId,
						LevelName = step.LevelName,
						IsPhysical = step.IsPhysical,
						DefinitionId = step.DefinitionId,
						DefinitionValue = step.DefinitionValue,
						Value = step.Value,
						CostCarrier = step.CostCarrier
					};

					return costAllocation;
				})
				.ToArray();
		}

		public static T UpdateCostAllocations<T>(this T @return)
			where T : Return
		{
			// A missing path sets CostAllocations to null, clearing any earlier rows.
			@return.CostAllocations = @return.CostAllocationPath.TransformToStructure<ReturnCostAllocation>()
				?.Select(x =>
				{
					x.ReturnId = @return.Id;

					return x;
				})
				.ToArray();

			return @return;
		}

		/// <summary>
		/// Returns null when no cost change applies. One such case is an hourly item returned as
		/// "NotUsed" without being scrapped.
		/// </summary>
		public static UsageCostEvent UpdatePickAndCreateUsageCostEventIfRequired<T>(
			this T @return,
			Pick pick,
			ItemLocationAssignmentView locationAssignmentView,
			ItemDeviceAssignmentView itemDeviceAssignment,
			SerializedItemInstanceView serializedItemInstance,
			SettingsView settings,
			VendorSettings vendorSettings,
			VendorSettings serviceVendorSettings,
			IReadOnlyDictionary<string, CustomFieldView> customFields,
			string[] legacyCustomFields,
			bool isScrap)
			where T : Return
		{
			var pickCustomFields = itemDeviceAssignment.Item.GetSFIItemCustomFieldValues(legacyCustomFields);

			UsageCostEvent usageCostEvent = null;

			// Hourly items are charged here, for time held, unless they are returned unused and
			// not scrapped.
			if (itemDeviceAssignment.Item.UsageCost?.Structure ==
				UsageCostStructure.Hourly &&
			   (isScrap ||
			    @return.TypeOfReturn != "NotUsed"))
			{
				usageCostEvent = new UsageCostEvent().FillEvent(
					pick,
					EventType.UseItem,
					itemDeviceAssignment,
					locationAssignmentView,
					null,
					vendorSettings,
					settings,
					customFields,
					pickCustomFields);

				usageCostEvent.Quantity = @return.Quantity;
				// Hours between pick and return: picked at 10:00, returned at 13:30, cost per hour
				// 4 and quantity 2 gives 3.5 * 4 * 2 = 28.
				var totalUsageHours = @return.CreatedOn - pick.CreatedOn;
				usageCostEvent.UsageCost =
					(decimal)totalUsageHours.Value.TotalHours * itemDeviceAssignment.Item.CostPerHour()
					.Value * @return.Quantity;
				usageCostEvent.VendorId = itemDeviceAssignment.Item.VendorItem.VendorId;
				usageCostEvent.ItemType = (int)itemDeviceAssignment.Item.Type;
				usageCostEvent.ManufacturerId = itemDeviceAssignment.Item.ManufacturerItem?.ManufacturerId;
				usageCostEvent.UserGroupName = Thread.CurrentPrincipal.GetRole();
				usageCostEvent = usageCostEvent.FillCostAllocations(pick.CostAllocations);
				ServiceVendorHelper.Update(usageCostEvent, itemDeviceAssignment.Item, serviceVendorSettings);
			}
			else if (itemDeviceAssignment.Item.UsageCost?.Structure != UsageCostStructure.Hourly &&
			    @return.TypeOfReturn == "NotUsed" &&
			    !(itemDeviceAssignment.Item.UsageCost?.Structure ==
				UsageCostStructure.Instance &&
				  pick.ItemState == LocationAssignmentRule.SerializedInstanceReceipt))
			{
				// Rebuilds the original pick charge for a non-hourly item returned unused.
				// Instance items picked in the SerializedInstanceReceipt state are left out, since
				// that pick was charged zero.
				usageCostEvent = pick.CreateUsageCostEvent(
					itemDeviceAssignment,
					locationAssignmentView,
					serializedItemInstance,
					settings,
					vendorSettings,
					serviceVendorSettings,
					customFields,
					pickCustomFields);
				if (usageCostEvent != null)
				{
					// Refunds the returned share. A pick charged 30 for quantity 3 with 2 returned
					// gives -30 / 3 * 2 = -20.
					usageCostEvent.UsageCost =
						-(decimal)usageCostEvent.UsageCost / pick.Quantity *
						@return.Quantity;
					usageCostEvent.Quantity = @return.Quantity;
					// Dated at the pick, not at the return.
					usageCostEvent.TimeStamp = pick.CreatedOn.Value;
				}
			}

			// Runs whether or not an event was created, and is the only change made to the pick.
			pick.CreatedIn ??= ApplicationConfiguration.GetNumericApplicationVersion();

			return usageCostEvent;
		}
	}
}
