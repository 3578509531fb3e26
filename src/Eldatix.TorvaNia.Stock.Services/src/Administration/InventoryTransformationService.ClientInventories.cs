/*
 * Turns stock count records into count sheets for client devices, one sheet per user who owns
 * records. It first reads the location assignments into memory and collects their distinct item
 * and location IDs. It then loads in-memory tables for items, custom field values, service codes,
 * locations, translations and serial numbers. Each user's records are joined to their assignments
 * and to these tables to build the sheet lines. Outside summary mode the finished sheets then go
 * to UpdateExpectedQuantities, together with the same inventory array and serial number table.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;

using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.Administration {
	public sealed partial class InventoryTransformationService : IInventoryTransformationService {
		/// <summary>
		/// The result is an in-memory sequence of sheets, not a database query. Every lookup table
		/// is filled before any sheet is built, so the number of store round trips does not grow
		/// with the number of users.
		/// </summary>
		public IQueryable<ClientInventory> Transform(
			IQueryable<Inventory> inventories,
			IQueryable<ItemLocationAssignment> itemLocationAssignments,
			IQueryable<SerializedItemInstance> serializedItems,
			string key,
			bool summary) {

			// The locale is read from the current thread principal. It picks the translation for
			// each item description, and the "Default" culture serves as the fallback.
			var locale = Thread.CurrentPrincipal.GetLocale();

			// Keep a materialized copy of assignments so we can reuse them
			// when building the different item and location lookup tables.
			var assignmentsArray = itemLocationAssignments.ToArray();
			// The HashSets drop duplicate IDs, so an item held in several locations is fetched
			// once. With no assignments, both sets are empty and every filter below has nothing to
			// match.
			var itemIds = new HashSet<string>(assignmentsArray.Select(x => x.ItemId));
			// Every LocationId found here must also exist in the location table below. The
			// dictionary indexer in the sheet query throws KeyNotFoundException for a missing key,
			// and the same holds for item IDs.
			var locationIds = new HashSet<string>(assignmentsArray.Select(x => x.LocationId));

			// Get a lookup table of all consigned, distinct items.
			var itemsLookup = this._itemRepository.Get()
				.AsNoTracking()
				.Filter(
					itemIds,
					x => itemIds.Contains(x.Id),
					x => new {
						x.Id,
						x.ExternalId,
						x.Name,
						x.Type,
						OrderCode = x.VendorItem.OrderCode,
						BarCode = x.VendorItem.BarCode,
						VendorId = x.VendorItem.VendorId,
						x.ManufacturerItem.ManufacturerId,
						x.CategoryId,
						x.PackageQuantity,
						x.HasServiceCalibration,
						x.IsSerialized,
						x.StandardCost,
						DispenseUnit = x.Units.DispenseUnit,
						x.HasLotNumbersTracking
					},
					x => itemIds.Contains(x.Id))
				.ToDictionary(x => x.Id);

			// Get a list of all item custom field values for all consigned, distinct items.
			var itemCustomFields = this._itemCustomFieldValueRepository.Get()
				.AsNoTracking()
				.Filter(
					itemIds,
					x => itemIds.Contains(x.ItemId),
					x => new {
						x.ItemId,
						x.CustomFieldId,
						x.Value
					},
					x => itemIds.Contains(x.ItemId))
				.ToLookup(x => x.ItemId, x => new CustomFieldValueView {
					CustomFieldId = x.CustomFieldId,
					Value = x.Value
				});

			// Get a lookup table of all, distinct item IDs with service calibration.
			var itemIdsWithService = new HashSet<string>();

			// Only items flagged HasServiceCalibration are queried for service codes, which keeps
			// the calibration query to the IDs that can have one.
			foreach (var item in itemsLookup.Values.Where(x => x.HasServiceCalibration).Select(x => x.Id)) {
				// Keys come from a dictionary and are already distinct, so no ID is added twice.
				itemIdsWithService.Add(item);
			}

			// Get a lookup table of all service calibrations for all items.
			var servicedItems = this._serviceCalibrationRepository.Get()
				.AsNoTracking()
				.Filter(
					itemIdsWithService,
					x => itemIdsWithService.Contains(x.Item.Id),
					x => new { x.Item.Id, ServiceCode = x.Code },
					x => itemIdsWithService.Contains(x.Id))
				.ToLookup(x => x.Id, x => x.ServiceCode);

			// Get a lookup table of all assigned locations.
			var locationsLookup = this._stockLocationRepository.Get()
				.AsNoTracking()
				.Filter(
					locationIds,
					x => locationIds.Contains(x.Id),
					x => new {
						x.Id,
						x.Name,
						StorageDeviceName = x.StorageDevice.Name,
						StorageModuleName = x.StorageModule.Name,
						DeviceName = x.StorageDevice.Device.Name,
						StockName = x.StorageDevice.Device.Stock.Name
					},
					x => locationIds.Contains(x.Id))
				.ToDictionary(x => x.Id);

			// Get all consigned, distinct items' translations in the
			// selected locale or the default culture.
			var translations = this._itemTranslationRepository.Get()
				.AsNoTracking()
				.Where(t => t.TranslationEntry.CultureCode == locale || t.TranslationEntry.CultureCode == "Default")
				.Filter(
					itemIds,
					x => itemIds.Contains(x.ItemId),
					t => new {
						t.ItemId,
						t.TranslationEntry.CultureCode,
						t.TranslationEntry.Translation
					},
					x => itemIds.Contains(x.ItemId))
				.ToLookup(
					t => new { ItemId = t.ItemId, CultureCode = t.CultureCode },
					t => t.Translation
				);

			// Get all serial numbers for the serialized items to be added immediately on consignment.
			var serialNumbers = serializedItems
				.Select(x => new { x.ItemId, x.SerialNumber, x.StockLocationId })
				.AsEnumerable()
				.ToLookup(x => x.ItemId, x => new ValueTuple<string, string>(x.SerialNumber, x.StockLocationId));

			// The records are read once into an array. The grouping and UpdateExpectedQuantities
			// then work on the same records rather than running the query again.
			var materializedInventories = inventories.ToArray();

			// A line is counted while it has no recorded real quantity; a summary shows every line.
			bool IsIncluded(Inventory inventory, ItemLocationAssignment locationAssignment) =>
				summary || inventory.InventoryItemAssignment?.RealQuantity == null;

			// Builds one count sheet from one group of records. The group is never empty, because
			// GroupBy never yields an empty group.
			ClientInventory TransformAggregate(IGrouping<string, Inventory> groups) {
				// Each call creates a new sheet for one user's group of records.
				ClientInventory clientInventory = new ClientInventory();
				// Every sheet gets the same caller-supplied key as its Id, even when several users
				// produce several sheets.
				clientInventory.Id = key;
				// Each sheet is built at version 1.
				clientInventory.Version = 1;
				// The device comes from the group's first record only, and is null when that
				// record has no device.
				clientInventory.DeviceId = groups.First().Device?.Id;
				// This check queries the full inventories source, not just this group, so each
				// sheet gets the same answer. It is true when any record's device has a storage
				// device of type OpenStorageDevice.
				clientInventory.IsOpenStorageDevice = inventories.Any((Inventory i) => i.Device.StorageDevices.Any((StorageDevice sd) => sd.DeviceType == DeviceType.OpenStorageDevice));
				// The join with "into" followed by "from" acts as an inner join: a record whose
				// assignment is not in assignmentsArray yields no line. Indexing an ILookup with a
				// missing key returns an empty sequence, so custom fields and serial numbers
				// become empty rather than failing. Indexing the service lookup gives no code
				// (null) when the item has none.
				clientInventory.InventoryItems = (from inventory in groups
				                                  join itemLocationAssignment in assignmentsArray on inventory.ItemLocationAssignmentId equals itemLocationAssignment.Id into locationAssignments
				                                  from locationAssignment in locationAssignments
				                                  where IsIncluded(inventory, locationAssignment)
				                                  let item = itemsLookup[locationAssignment.ItemId]
				                                  let customFieldValues = itemCustomFields[item.Id]
				                                  let serviceCode = servicedItems[item.Id]?.FirstOrDefault()
				                                  let location = locationsLookup[locationAssignment.LocationId]
				                                  let serialNoCount = serialNumbers[locationAssignment.ItemId]?.Where(x => !string.IsNullOrWhiteSpace(x.Item2)).Count() ?? 0
				                                  select new ClientInventoryItem
				                                  {
				                                      // Id and Version are copied from the inventory
				                                      // record. For a non-summary line, ExpectedQuantity
				                                      // is the assigned quantity plus the item's serial
				                                      // records that carry a non-blank location ID. These
				                                      // records are counted across all locations for the
				                                      // item. For example, a quantity of 3 with serial
				                                      // locations "L1", "L2" and blank gives 5. The
				                                      // description tries the locale translation, then
				                                      // "Default". The location label joins the names with
				                                      // dashes and leaves out the module part when the
				                                      // module is null, so "Cab-Mod-L3" or "Cab-L3". A
				                                      // line counts as modified when its change reason is
				                                      // anything but Inventory.
				                                      Id = inventory.Id,
				                                      Version = inventory.Version,
				                                      ExpectedQuantity = summary ? inventory.ExpectedQuantity : locationAssignment.Quantity + serialNoCount,
				                                      ItemId = locationAssignment.ItemId,
				                                      ItemExternalId = item.ExternalId,
				                                      ItemName = item.Name,
				                                      ItemType = item.Type,
				                                      ItemDescription = translations[new { ItemId = locationAssignment.ItemId, CultureCode = locale }]?.FirstOrDefault() ?? translations[new { ItemId = locationAssignment.ItemId, CultureCode = "Default" }]?.FirstOrDefault(),
				                                      OrderCode = item.OrderCode,
				                                      ServiceCode = serviceCode,
				                                      BarCode = item.BarCode,
				                                      PackageQuantity = item.PackageQuantity,
				                                      VendorId = item.VendorId,
				                                      CategoryId = item.CategoryId,
				                                      ManufacturerId = item.ManufacturerId,
				                                      CustomFieldValues = new List<CustomFieldValueView>(customFieldValues ?? System.Array.Empty<CustomFieldValueView>()),
				                                      SerialNumbers = serialNumbers[locationAssignment.ItemId]?.Select(x => x.Item1).ToArray(),
				                                      IsSerialized = item.IsSerialized,
				                                      StandardCost = item.StandardCost ?? decimal.Zero,
				                                      LastInventory = locationAssignment.LastInventory,
				                                      StockLocationRule = locationAssignment.Rule,
				                                      Stock = location.StockName,
				                                      Device = location.DeviceName,
				                                      StockLocation = location.StorageDeviceName + ((location.StorageModuleName != null) ? ("-" + location.StorageModuleName) : "") + "-" + location.Name,
				                                      StockLocationId = location.Id,
				                                      StorageDevice = location.StorageDeviceName,
				                                      RealQuantity = inventory.InventoryItemAssignment?.RealQuantity,
				                                      UnitOfMeasure = item.DispenseUnit,
				                                      Reason = inventory.InventoryItemAssignment?.Reason,
				                                      HasLotNumbersTracking = item.HasLotNumbersTracking,
				                                      LotNumber = locationAssignment.LotNumber,
				                                      IsModifiedSinceLastInventory = locationAssignment.ChangeReason != ChangeReason.Inventory
				                                  }).ToArray();
				// The sheet's lines are already materialized by ToArray, so the sheet keeps no
				// link to the lookups or the source query.
				return clientInventory;
			}

			// For each inventory ...
			var normalized = materializedInventories
				// ... group by user.
				.AsEnumerable()
				.GroupBy(inventory => inventory.UserName)
				// ... summarise the inventory counts.
				.Select(x => TransformAggregate(x))
				.ToArray();

			// Summary sheets keep each record's stored ExpectedQuantity, so this second pass runs
			// only for counting sheets.
			if (!summary) {
				// ... apply expected quantities.
				this.UpdateExpectedQuantities(normalized, materializedInventories, serialNumbers);
			}

			// AsQueryable over the array means any further LINQ the caller applies runs in memory,
			// not against the store.
			return normalized.AsQueryable();
		}
	}
}
