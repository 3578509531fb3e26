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

namespace Eldatix.TorvaNia.Stock.Services.Administration {
	public sealed partial class InventoryTransformationService : IInventoryTransformationService {
		/// <summary>
		/// Builds one ClientInventory per distinct UserName from the given inventories, using
		/// lookups built from the assignments and serialized items.
		/// </summary>
		public IQueryable<ClientInventory> Transform(
			IQueryable<Inventory> inventories,
			IQueryable<ItemLocationAssignment> itemLocationAssignments,
			IQueryable<SerializedItemInstance> serializedItems,
			string key,
			bool summary) {

			var stockKey = key;
			var clientInventories = inventories;
			var includeSummaryOnly = summary;
			// The current principal's locale picks which translations are loaded, alongside the
			// "Default" culture.
			var locale = Thread.CurrentPrincipal.GetLocale();

			// Keep a materialized copy of assignments so we can reuse them
			// when building the different item and location lookup tables.
			var assignmentsArray = itemLocationAssignments.ToArray();
			// The hash sets remove duplicate IDs, so an item or location assigned several times is
			// looked up only once. With no assignments, both sets are empty.
			var itemIds = new HashSet<string>(assignmentsArray.Select(x => x.ItemId));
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

			// Only items flagged with service calibration are added, which limits the calibration
			// query to those items.
			foreach (var item in itemsLookup.Values.Where(x => x.HasServiceCalibration).Select(x => x.Id)) {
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

			// The inventories are materialized once so that the grouping and the expected-quantity
			// update work on the same records and the query runs only once.
			var materializedInventories = clientInventories.ToArray();

			// For each inventory ...
			var normalized = materializedInventories
				// ... group by user.
				.AsEnumerable()
				.GroupBy(inventory => inventory.UserName)
				// ... summarise the inventory counts.
				.Select(x => this.TransformAggregate(x))
				.ToArray();

			// When only a summary is requested, expected quantities are left as TransformAggregate
			// produced them.
			if (!includeSummaryOnly) {
				// ... apply expected quantities.
				this.UpdateExpectedQuantities(normalized, materializedInventories, serialNumbers);
			}

			// The result is an in-memory array wrapped as IQueryable, so any further operators run
			// as LINQ to Objects, not against the database.
			return normalized.AsQueryable();
		}
	}
}
