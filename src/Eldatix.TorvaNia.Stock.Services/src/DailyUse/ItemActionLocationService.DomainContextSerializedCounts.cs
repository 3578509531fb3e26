/*
 * Builds, for one item of a pick action, the storage locations on a given device to pick it from,
 * as ItemLocationForItemActionView rows. Both methods read the item's location assignments on that
 * device, attach a translation for the locale with a "Default" fallback, trim the item's legacy
 * custom fields, load barcodes and legacy custom field definitions, and project each location into
 * a view. Views are walked in quantity order until the action's remaining quantity is covered, and
 * the last view's Quantity is cut to what is still needed. GetSerializedItemsCount lists every
 * serial number at a location, while GetSerializedItemsCountforAPI counts only locked instances
 * among the action's requested serial numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.Extensions;
using ApiException = Eldatix.TorvaNia.Domain.Model.ApiException;
using Dimension = Eldatix.TorvaNia.Stock.Abstractions.ValueTypes.Dimension;
using DomainContext = Eldatix.TorvaNia.Stock.Abstractions.DomainContext;
using ItemLocationView = Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views.ItemLocationView;
using LocationView = Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views.LocationView;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
	public partial class ItemActionLocationService : IItemActionLocationService
	{
		/// <param name="deviceId">Used as a storage device identifier param.</param>
		/// <param name="itemActionView">Item action dto to match the item locations for.</param>
		public async Task<IEnumerable<ItemLocationForItemActionView>> GetSerializedItemsCount(string deviceId,
			ItemActionForPickView itemActionView, string locale)
		{
			// Assignments of the action's item on the device identified by deviceId. The
			// description comes from the translation for locale, or from the "Default" culture
			// entry when there is none; it stays null when neither exists.
			var itemActionToPickBaseQuery = DomainContext.ItemLocationAssignments
				.Where(assignment => assignment.Location.StorageDevice.DeviceId == deviceId &&
					assignment.ItemId == itemActionView.ItemId)
				.Select(assignment => new
				{
					assignment,
                    translation = assignment.Item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == locale) ?? assignment.Item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == "Default")
				});

			// Runs before any of the projections below are enumerated, so the
			// TrimLegacyCustomFieldAttribute result is written back onto each assignment's Item
			// first.
			foreach (var itemActionLocation in itemActionToPickBaseQuery.AsEnumerable())
			{
				itemActionLocation.assignment.Item.CustomField1 = itemActionLocation.assignment.Item.CustomField1.TrimLegacyCustomFieldAttribute();
				itemActionLocation.assignment.Item.CustomField2 = itemActionLocation.assignment.Item.CustomField2.TrimLegacyCustomFieldAttribute();
				itemActionLocation.assignment.Item.CustomField3 = itemActionLocation.assignment.Item.CustomField3.TrimLegacyCustomFieldAttribute();
			}

			// Pairs each assignment with the serial numbers of instances of the same item stored
			// at that assignment's location. No status, loss or reservation filter is applied
			// here, unlike in GetSerializedItemsCountforAPI.
			var itemActionItemLocations = itemActionToPickBaseQuery.Select(a => new
			{
                a.assignment,
                a.translation,
				serialNumbers = DomainContext.SerializedItemInstances
					.Where(s => s.ItemId == a.assignment.ItemId &&
						s.StockLocationId == a.assignment.LocationId)
					.Select(s => s.SerialNumber),
			});

			// Barcodes keyed by ItemId, filtered the same way as the base query. A view uses the
			// first one only when the item has no vendor barcode.
			var itemBarCodes = await DomainContext.ItemLocationAssignments
				.Where(ass =>
					ass.Location.StorageDevice.DeviceId == deviceId &&
					ass.ItemId == itemActionView.ItemId)
				.SelectMany(ass => ass.Item.ItemBarCodes)
				.Select(b => new { b.ItemId, b.BarCode })
				.ToLookupAsync(t => t.ItemId, t => t.BarCode);

			// Loaded once and passed to ToSFIViews for every view together with the item's trimmed
			// CustomField1 to CustomField3. In the views that follow, OrderByDescending on a bool
			// puts zero-quantity locations first, then the rest by quantity, largest first;
			// Quantity and AvailableQuantity both start as the assignment's stock.
			var legacyCustomFields = await Context.GetLegacyCustomFieldValues(null);

			//first locations filled are the ones with max quantity in location
			var views = itemActionItemLocations.OrderByDescending(al => al.assignment.Quantity == 0)
				.ThenByDescending(al => al.assignment.Quantity)
				.Select(a => new
				{
					assignment = a,
					item = a.assignment.Item,
					serialNumbersInItemAction = a.serialNumbers.ToArray(),
					qty = a.assignment.Quantity
				}).AsEnumerable().Select(a => new ItemLocationForItemActionView
				{
					ItemId = a.assignment.assignment.ItemId,
					ItemExternalId = a.item.ExternalId,
					ItemName = a.item.Name,
					Description = a.assignment.translation?.TranslationEntry.Translation,
					ItemType = a.item.Type,
					OwnCategory = a.item.Category?.Name,
					PackageQuantity = a.item.PackageQuantity ?? 1,
					CustomFieldValues = a.item.CustomFieldValues.ToSFIViews(legacyCustomFields, a.item.CustomField1, a.item.CustomField2, a.item.CustomField3),
					Vendor = a.item.VendorItem?.VendorName,
					Manufacturer = a.item.ManufacturerItem?.ManufacturerName,
					OrderCode = a.item.VendorItem?.OrderCode,
					ServiceCode = a.item.HasServiceCalibration ? a.item.ServiceCalibration.Code : null,
					BarCode = a.item.VendorItem?.BarCode ?? itemBarCodes[a.assignment.assignment.ItemId].FirstOrDefault(),
                    LocationPosition = new Dimension
					{
						Z = a.assignment.assignment.Location.Z,
						X = a.assignment.assignment.Location.X,
						Y = a.assignment.assignment.Location.Y
					},
					LocationDimension = new Dimension
					{
						X = a.assignment.assignment.Location.Dimension?.X,
						Y = a.assignment.assignment.Location.Dimension?.Y,
						Z = a.assignment.assignment.Location.Dimension?.Z
					},
                    LocationId = a.assignment.assignment.LocationId,
					LocationName = a.assignment.assignment.Location.DisplayName,
					LocationRule = a.assignment.assignment.Rule,
					Quantity = a.qty,
					AvailableQuantity = a.assignment.assignment.Quantity,
					UnitOfMeasure = a.item.Units?.DispenseUnit,
					StorageModuleName = a.assignment.assignment.Location.StorageModule?.Name,
					StorageDeviceId = a.assignment.assignment.Location.StorageDevice.Id,
					StorageDeviceName = a.assignment.assignment.Location.StorageDevice.Name,
					IsOpenStorageDevice = a.assignment.assignment.Location.StorageDevice.DeviceType == DeviceType.OpenStorageDevice,
					IsCoilStorageDevice = a.assignment.assignment.Location.StorageDevice.DeviceType == DeviceType.Coil,
					IsControlledStorageModule = a.assignment.assignment.Location.StorageModule?.IsControlled ?? false,
					StorageDeviceManufacturer = a.assignment.assignment.Location.StorageDevice.Manufacturer,
					StorageModuleOrder = a.assignment.assignment.Location.StorageModule?.Order ?? 1,
					Capabilities = (long) a.assignment.assignment.Location.StorageDevice.Capabilities,
					IsSerialized = a.assignment.assignment.Item.IsSerialized,
					IsAssembly = a.assignment.assignment.Item.IsAssembly,
					SerialNumbers = a.serialNumbersInItemAction,
					HasLotNumbersTracking = a.assignment.assignment.Item.HasLotNumbersTracking,
					LotNumber = a.assignment.assignment.LotNumber,
					ItemActionListId = itemActionView.ItemActionListId,
					ItemActionId = itemActionView.Id
				});

			// Quantity still to pick: AvailableQuantity when set, otherwise TotalQuantity minus
			// PickUpQuantity, e.g. 10 - 4 = 6. TakeWhile subtracts each view's Quantity from this
			// captured counter and keeps the view while the amount left before the subtraction was
			// positive.
			var quantity = itemActionView.AvailableQuantity ?? itemActionView.TotalQuantity - itemActionView.PickUpQuantity;

			// filter valid locations
			var validLocations = views.AsEnumerable()
				.TakeWhile(view => (quantity -= view.Quantity) + view.Quantity > 0)
				.Select(view =>
				{
					// The predicate has already subtracted this view's Quantity, so a negative
					// counter means this view overshoots. Example with 5 needed and views of 3, 4,
					// 2: 5-3=2 keeps 3; 2-4=-2 keeps 4+(-2)=2; -2-2=-4 gives -2 before
					// subtracting, so the walk stops with 3 + 2 = 5. Zero-quantity views at the
					// front pass while anything is still needed.
					view.Quantity = quantity < 0 ? view.Quantity + quantity : view.Quantity;
					// The view is changed in place. AvailableQuantity keeps the full location
					// stock, while Quantity becomes the amount to pick there.
					return view;
				}).OrderBy(i => i.Name)
			       .ThenBy(i => i.StorageDeviceName)
			       .ThenBy(i => i.StorageModuleName)
			       .ThenBy(i => i.LocationName)
			       .ThenBy(i => i.LotNumber);

			// The returned sequence is deferred, so the countdown runs only when the caller
			// enumerates it. OrderBy then re-sorts the kept views ascending by Name, device,
			// module, location and lot, which drops the quantity order used for the countdown.
			return validLocations;
		}

		/// <param name="deviceId">Used as a storage device identifier param.</param>
		/// <param name="itemActionView">Item action dto to match entity query that returns <see cref="SerializedItemCount"/></param>
		public async Task<IEnumerable<ItemLocationForItemActionView>> GetSerializedItemsCountforAPI(string deviceId,
			ItemActionForPickView itemActionView, string locale)
		{
			// Same assignment query and translation fallback as in GetSerializedItemsCount.
			var itemActionToPickBaseQuery = DomainContext.ItemLocationAssignments
				.Where(assignment => assignment.Location.StorageDevice.DeviceId == deviceId &&
					assignment.ItemId == itemActionView.ItemId)
				.Select(assignment => new
				{
					assignment,
					translation = assignment.Item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == locale) ?? assignment.Item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == "Default")
				});

			// As above, this trims the custom fields before the join and projections below read
			// the items.
			foreach (var itemActionLocation in itemActionToPickBaseQuery.AsEnumerable())
			{
				itemActionLocation.assignment.Item.CustomField1 = itemActionLocation.assignment.Item.CustomField1.TrimLegacyCustomFieldAttribute();
				itemActionLocation.assignment.Item.CustomField2 = itemActionLocation.assignment.Item.CustomField2.TrimLegacyCustomFieldAttribute();
				itemActionLocation.assignment.Item.CustomField3 = itemActionLocation.assignment.Item.CustomField3.TrimLegacyCustomFieldAttribute();
			}

			// Usable serialized instances of the item: not bound to another item action, not lost,
			// not marked Scrapped or Verification, and Free, ReservedForItemAction or InStock.
			// Because ReservationStatus is part of the group key, each group's LockedSerialNumbers
			// is either all of its serial numbers, when the group is Locked, or empty. One
			// location can therefore yield several groups.
			var itemInstances = DomainContext.SerializedItemInstances
				.Where(sinst => sinst.ItemId == itemActionView.ItemId &&
				(!sinst.ItemActionId.HasValue || sinst.ItemActionId == itemActionView.Id) &&
				!sinst.IsLost &&
				sinst.Mark != SerializedItemMark.Scrapped &&
				sinst.Mark != SerializedItemMark.Verification &&
				(sinst.Status == SerializedItemStatus.Free || sinst.Status == SerializedItemStatus.ReservedForItemAction || sinst.Status == SerializedItemStatus.InStock))
				.GroupBy(sinst => new
				{
					sinst.ItemId,
					sinst.ReservationStatus,
					sinst.StockLocationId
				}, (baseData, items) => new SerializedItemCount
				{
					ItemId = baseData.ItemId,
                    LockedSerialNumbers = items.Where(inst => inst.ReservationStatus == SerializedItemReservationStatus.Locked).Select(inst => inst.SerialNumber),
					StockLocationId = baseData.StockLocationId,
					SerialNumbers = items.Select(inst => inst.SerialNumber)
				});

			// The GroupJoin with DefaultIfEmpty forms a left join on item and location, giving one
			// row per matching group, or one row with a null group. Non-serialized items always
			// pass. Serialized rows pass only when the group holds at least one of the action's
			// SerialNumbers; a null list drops them. assignmentQuantity is the stock quantity for
			// non-serialized items. For serialized items it is the number of locked serials that
			// were also requested, e.g. locked {A,B,C} with requested {B,C,D} gives 2, and an
			// unlocked group gives 0.
			var itemActionItemInstanceLocationBaseData = itemActionToPickBaseQuery
				.GroupJoin(itemInstances,
                    assignment => new { itemId = assignment.assignment.ItemId, locationId = assignment.assignment.LocationId },
					serInstances => new { itemId = serInstances.ItemId, locationId = serInstances.StockLocationId },
					(assignment, serInstances) => new { assignment, serInstances = serInstances })
				.SelectMany(instance => instance.serInstances.DefaultIfEmpty(), (assignment, serializedInstance) => new
				{
					assignment = assignment.assignment,
					serializedInstance = serializedInstance
				}).Where(data => !data.assignment.assignment.Item.IsSerialized ||
					data.serializedInstance.SerialNumbers.Any(x => itemActionView.SerialNumbers?.Contains(x) == true)).Select(instance
						=> new
						{
							assignment = instance,
							item = instance.assignment.assignment.Item,
							assignmentQuantity = !instance.assignment.assignment.Item.IsSerialized ? instance.assignment.assignment.Quantity : instance.serializedInstance.LockedSerialNumbers.Intersect(itemActionView.SerialNumbers ?? new string[] { }).Count(),
						});


			// Barcode lookup for the fallback; views here index it by the item's Id rather than
			// the assignment's ItemId.
			var itemBarCodes = await DomainContext.ItemLocationAssignments
				.Where(ass =>
					ass.Location.StorageDevice.DeviceId == deviceId &&
					ass.ItemId == itemActionView.ItemId)
				.SelectMany(ass => ass.Item.ItemBarCodes)
				.Select(b => new { b.ItemId, b.BarCode })
				.ToLookupAsync(t => t.ItemId, t => t.BarCode);

			// In the views below, AvailableQuantity is capped, e.g. assignmentQuantity 4 with
			// TotalQuantity 10 and AvailableQuantity 7 gives min(4, 10 - 7) = 3. Under the
			// FirstInFirstOut rule a view lists every serial number of its group; under other
			// rules it lists only those the action requested. Views are ordered as in
			// GetSerializedItemsCount but by assignmentQuantity.
			var legacyCustomFields = await Context.GetLegacyCustomFieldValues(null);

			//first locations filled are the ones with max quantity in location
			var views = itemActionItemInstanceLocationBaseData.OrderByDescending(al => al.assignmentQuantity == 0)
				.ThenByDescending(al => al.assignmentQuantity)
				.Select(a => new ItemLocationForItemActionView
				{
					ItemId = a.assignment.assignment.assignment.ItemId,
					ItemExternalId = a.item.ExternalId,
					ItemName = a.item.Name,
					Description = a.assignment.assignment.translation?.TranslationEntry.Translation,
					ItemType = a.item.Type,
					OwnCategory = a.item.Category?.Name,
					PackageQuantity = a.item.PackageQuantity ?? 1,
					CustomFieldValues = a.item.CustomFieldValues.ToSFIViews(legacyCustomFields, a.item.CustomField1, a.item.CustomField2, a.item.CustomField3),
					Vendor = a.item.VendorItem?.VendorName,
					Manufacturer = a.item.ManufacturerItem?.ManufacturerName,
					OrderCode = a.item.VendorItem?.OrderCode,
					ServiceCode = a.item.HasServiceCalibration ? a.item.ServiceCalibration.Code : null,
					BarCode = a.item.VendorItem?.BarCode ?? itemBarCodes[a.item.Id].FirstOrDefault(),
					LocationId = a.assignment.assignment.assignment.LocationId,
					LocationName = a.assignment.assignment.assignment.Location.DisplayName,
					LocationPosition = new Dimension
					{
						Z = a.assignment.assignment.assignment.Location.Z,
						X = a.assignment.assignment.assignment.Location.X,
						Y = a.assignment.assignment.assignment.Location.Y
					},
					LocationDimension = new Dimension
					{
						X = a.assignment.assignment.assignment.Location.Dimension?.X,
						Y = a.assignment.assignment.assignment.Location.Dimension?.Y,
						Z = a.assignment.assignment.assignment.Location.Dimension?.Z
					},
					LocationRule = a.assignment.assignment.assignment.Rule,
					Quantity = a.assignmentQuantity,
					AvailableQuantity = Math.Min(a.assignmentQuantity,
						itemActionView.TotalQuantity - (itemActionView.AvailableQuantity ?? 0)),
					UnitOfMeasure = a.item.Units?.DispenseUnit,
					StorageModuleName = a.assignment.assignment.assignment.Location.StorageModule?.Name,
					StorageDeviceId = a.assignment.assignment.assignment.Location.StorageDevice.Id,
					StorageDeviceName = a.assignment.assignment.assignment.Location.StorageDevice.Name,
					IsOpenStorageDevice = a.assignment.assignment.assignment.Location.StorageDevice.DeviceType == DeviceType.OpenStorageDevice,
					IsCoilStorageDevice = a.assignment.assignment.assignment.Location.StorageDevice.DeviceType == DeviceType.Coil,
					IsControlledStorageModule = a.assignment.assignment.assignment.Location.StorageModule?.IsControlled ?? false,
					StorageDeviceManufacturer = a.assignment.assignment.assignment.Location.StorageDevice.Manufacturer,
					StorageModuleOrder = a.assignment.assignment.assignment.Location.StorageModule?.Order ?? 1,
					Capabilities = (long) a.assignment.assignment.assignment.Location.StorageDevice.Capabilities,
					IsSerialized = a.assignment.assignment.assignment.Item.IsSerialized,
					IsAssembly = a.assignment.assignment.assignment.Item.IsAssembly,
					HasLotNumbersTracking = a.assignment.assignment.assignment.Item.HasLotNumbersTracking,
					LotNumber = a.assignment.assignment.assignment.LotNumber,
					SerialNumbers = a.assignment.assignment.assignment.Rule == LocationAssignmentRule.FirstInFirstOut ?
						a.assignment.serializedInstance?.SerialNumbers.ToArray() : a.assignment.serializedInstance?.SerialNumbers.Intersect(itemActionView.SerialNumbers ?? new string[] { }).ToArray()
				});

			// Same remaining quantity and countdown as in GetSerializedItemsCount, applied to the
			// counts computed from assignmentQuantity.
			var quantity = itemActionView.AvailableQuantity ?? itemActionView.TotalQuantity - itemActionView.PickUpQuantity;

			//filter valid locations
			var validLocations = views.AsEnumerable()
				.TakeWhile(view => (quantity -= view.Quantity) + view.Quantity > 0)
				.Select(view =>
				{
					// Cuts the view that overshoots the remaining quantity, as in the worked
					// example above; AvailableQuantity keeps its capped value.
					view.Quantity = quantity < 0 ? view.Quantity + quantity : view.Quantity;
					return view;
				}).OrderByDescending(i => i.Name)
				.ThenByDescending(i => i.StorageDeviceName)
				.ThenByDescending(i => i.StorageModuleName)
				.ThenByDescending(i => i.LocationName)
				.ThenByDescending(i => i.LotNumber);

			// The final sort is descending on every key, the reverse of the ascending order in
			// GetSerializedItemsCount.
			return validLocations;
		}
	}
}
