/*
 * Builds client-facing inventory views from inventory records, item location assignments and
 * serialized item instances, and maps counted client items back into inventory item assignments.
 * Each builder materializes its assignment input and loads translations, categories, service
 * calibration codes, legacy custom fields and coded bar codes into in-memory lookups. It then
 * projects every joined row into a ClientInventoryItem. After projection, the location iterator
 * service assigns group IDs, and two builders also have it order the items. The device-grouped
 * builder, when not in summary mode, writes corrected expected quantities back through the
 * inventory repository.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;

using Autofac;

using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.Extensions;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
	/// <summary>
	/// Holds only injected repositories and services and keeps no per-call state, so every
	/// Transform call works from lookups it builds itself.
	/// </summary>
	public class InventoryTransformationService : IInventoryTransformationService
	{
		private readonly IItemTranslationRepository _itemTranslationRepository;
		private readonly IItemCategoryRepository _itemCategoryRepository;
		private readonly IServiceCalibrationRepository _serviceCalibrationRepository;
		private readonly IInventoryRepository _inventoryRepository;
		private readonly IItemLocationIteratorService _locationIteratorService;
		private readonly IDailyUseCodeEntityRepository _dailyUseCodeEntityRepository;
		private readonly IDailyUseItemCustomFieldValueService _itemCustomFieldValueService;

		public InventoryTransformationService(
			IItemLocationIteratorService locationIteratorService,
			IDailyUseItemCustomFieldValueService itemCustomFieldValueService,
			IItemTranslationRepository itemTranslationRepository,
			IItemCategoryRepository itemCategoryRepository,
			IServiceCalibrationRepository serviceCalibrationRepository,
			IInventoryRepository inventoryRepository,
			IDailyUseCodeEntityRepository dailyUseCodeEntityRepository
		)
		{
			_itemTranslationRepository = itemTranslationRepository;
			_itemCategoryRepository = itemCategoryRepository;
			_serviceCalibrationRepository = serviceCalibrationRepository;
			_inventoryRepository = inventoryRepository;
			_locationIteratorService = locationIteratorService;
			_dailyUseCodeEntityRepository = dailyUseCodeEntityRepository;
			_itemCustomFieldValueService = itemCustomFieldValueService;
		}

		/// <summary>
		/// Returns one ClientInventory per device among the given inventory records. In summary
		/// mode it lists every joined item with the stored expected quantity. Otherwise it lists
		/// only items with no recorded real quantity, using the assignment's current quantity, and
		/// then updates the stored expected quantities.
		/// </summary>
		public IQueryable<Eldatix.TorvaNia.Stock.Contracts.Views.ClientInventory> Transform(
			IQueryable<Inventory> inventories,
			IQueryable<ItemLocationAssignmentView> assignments,
			IQueryable<SerializedItemInstanceView> serializedItems,
			string key,
			bool summary)
		{
			// The locale comes from the current thread's principal; translations are looked up
			// first in this culture and then under "Default".
			var locale = Thread.CurrentPrincipal.GetLocale();

			var assignmentsArray = assignments.ToArray();
			string[] itemIds = null;
			// Below 1000 assignments the distinct item ids are collected so the translation query
			// can be narrowed to them; at 1000 or more itemIds stays null and no id filter is
			// applied.
			if (assignmentsArray.Length < 1000)
			{
				itemIds = assignmentsArray.Select(x => x.ItemId).Distinct().ToArray();
			}

			var translationEntries =
				_itemTranslationRepository.Get()
					.Where(t => t.TranslationEntry.CultureCode == locale || t.TranslationEntry.CultureCode == "Default")
					.Where(
						t =>
							t.Item.Status == ItemStatus.Active
							|| t.Item.Status == ItemStatus.Imported
							|| t.Item.Status == ItemStatus.Failed
							|| t.Item.Status == ItemStatus.Processed
							|| t.Item.Status == ItemStatus.New
					);

			// If itemIds is null, the lifted comparison null < 1000 is false, so the filter is
			// skipped. For example, 1200 assignments leave itemIds null and load translations for
			// all items with a listed status. When itemIds is set, it holds at most 999 distinct
			// ids, so the filter always applies.
			if (itemIds?.Length < 1000)
			{
				translationEntries = translationEntries.Where(t => itemIds.Contains(t.ItemId));
			}

			// The key is an anonymous type with value equality, so the indexer calls below match
			// on ItemId and CultureCode together. A missing key yields an empty sequence, and
			// FirstOrDefault then gives null.
			var translations =
				translationEntries.Select(t => new {t.ItemId, t.TranslationEntry.CultureCode, t.TranslationEntry.Translation}).
					ToLookup(t => new {t.ItemId, t.CultureCode}, t => t.Translation);

			// Loads every category, not only those used by the assignments.
			var categories = _itemCategoryRepository.Get().Select(x => new {x.Id, x.Name}).ToLookup(x => x.Id, x => x.Name);

			// AsEnumerable makes ToLookup run in memory, grouping each item's serial numbers with
			// the stock location they sit in.
			var serializedItemsArray =
				serializedItems.Select(x => new {x.ItemId, x.SerialNumber, x.StockLocationId}).AsEnumerable().ToLookup(
					x => x.ItemId,
					x => (SerialNumber: x.SerialNumber, LocationId: x.StockLocationId));

			// Only items flagged with service calibration are queried for service codes. When
			// there are none, serviceCodes stays null and every ServiceCode below becomes null
			// through the null-conditional access.
			var itemIdsWithServiceCalibration = assignmentsArray.Where(x => x.Item.HasServiceCalibration).Select(x => x.ItemId).Distinct().ToArray();

			ILookup<string, string> serviceCodes = null;

			if (itemIdsWithServiceCalibration.Any())
			{
				var serviceCalibrations =
					_serviceCalibrationRepository.Get().Where(x => itemIdsWithServiceCalibration.Contains(x.Item.Id)).Select(x => new {x.Item.Id, x.Code});
				serviceCodes = serviceCalibrations.ToLookup(x => x.Id, x => x.Code);
			}
			var legacyCustomFields =_itemCustomFieldValueService.GetLegacyCustomFields();

			// Loads all coded item bar codes keyed by entity id; these are used only when an
			// item's vendor item has no bar code.
			var itemBarCodes =
				_dailyUseCodeEntityRepository.Get()
					.Where(x => x.CodeType == CodeType.CodedItemBarCode && x.EntityType == "Item").ToLookup(x => x.EntityId, x => x.Code);

			// Inventory records are grouped by Device. Within each group they are joined to
			// assignments on ItemLocationAssignmentId. A record with no matching assignment is
			// dropped by SelectMany, and one that matches several assignments yields one client
			// item per match.
			var inventoriesArray = inventories.ToArray();
			var result = inventoriesArray
				.GroupBy(inventory => inventory.Device)
				.Select(
					groups => new Contracts.Views.ClientInventory
					{
						Id = key,
						Version = 1,
						IsOpenStorageDevice = groups.Key.StorageDevices.Any(sd => sd.DeviceType == DeviceType.OpenStorageDevice || sd.DeviceType == DeviceType.MagicBin),
						DeviceId = groups.Key.Id,
						InventoryItems = groups.GroupJoin(
									assignmentsArray,
									item => item.ItemLocationAssignmentId,
									locationAssignment => locationAssignment.Id,
									(item, locationAssignments) => new {item, locationAssignments})
							.SelectMany(a => a.locationAssignments, (a, locationAssignment) => new {a.item, locationAssignment})
							.Where(a => summary || a.item.InventoryItemAssignment?.RealQuantity == null)
							.Select(
								a =>
								{
									// ExpectedQuantity follows the summary flag as described
									// above. SerialNumbers lists the item's serial numbers across
									// all stock locations, without filtering to this location.
									// IsModifiedSinceLastInventory is true unless the assignment's
									// last change reason is Inventory, and a missing change reason
									// also counts as modified.
									var clientItem = new Contracts.Views.ClientInventoryItem()
									{
										Id = a.item.Id,
										Version = a.item.Version,
										ExpectedQuantity = summary ? a.item.ExpectedQuantity : a.locationAssignment.Quantity,
										ItemId = a.locationAssignment.ItemId,
										ItemExternalId = a.locationAssignment.Item.ExternalId,
										Description = translations[new {a.locationAssignment.ItemId, CultureCode = locale}].FirstOrDefault() ??
										              translations[new {a.locationAssignment.ItemId, CultureCode = "Default"}].FirstOrDefault(),
										OrderCode = a.locationAssignment.Item.VendorItem?.OrderCode,
										ServiceCode = serviceCodes?[a.locationAssignment.ItemId]?.FirstOrDefault(),
										BarCode = a.locationAssignment.Item.VendorItem?.BarCode ?? itemBarCodes[a.locationAssignment.ItemId].FirstOrDefault(),
										CustomFieldValues = a.locationAssignment.Item.CustomFieldValues.ToSFIViews(legacyCustomFields, 
											a.locationAssignment.Item.CustomField1, a.locationAssignment.Item.CustomField2, a.locationAssignment.Item.CustomField3),
										ItemType = a.locationAssignment.Item.Type,
										OwnCategory = categories[a.locationAssignment.Item.CategoryId].FirstOrDefault(),
										Vendor = a.locationAssignment.Item.VendorItem?.VendorName,
										Manufacturer = a.locationAssignment.Item.ManufacturerItem?.ManufacturerName,
										StandardCost = a.locationAssignment.Item.StandardCost.GetValueOrDefault(),
										ItemName = a.locationAssignment.Item.Name,
										IsSerialized = a.locationAssignment.Item.IsSerialized,
										IsAssembly = a.locationAssignment.Item.IsAssembly,
										SerialNumbers = serializedItemsArray[a.locationAssignment.ItemId].Select(x => x.SerialNumber).ToArray(),
										LastInventory = a.locationAssignment.LastInventory,
										StockLocationRule = a.locationAssignment.Rule,
										Stock = groups.Key.Stock.Name,
										Device = groups.Key.Name,
										StockLocation = a.locationAssignment.Location.DisplayName,
										StockLocationId = a.locationAssignment.Location.Id,
										StorageDevice = a.locationAssignment.Location.StorageDevice.Name,
										StorageDeviceId = a.locationAssignment.Location.StorageDeviceId,
										StorageModule = a.locationAssignment.Location.StorageModule?.Name,
										StorageModuleId = a.locationAssignment.Location.StorageModuleId,
										IsOpenStorageDevice =
											a.locationAssignment.Location.StorageDevice.DeviceType == DeviceType.OpenStorageDevice ||
											a.locationAssignment.Location.StorageDevice.DeviceType == DeviceType.MagicBin,
										IsCoilStorageDevice = a.locationAssignment.Location.StorageDevice.DeviceType == DeviceType.MagicBin,
										IsControlledStorageModule = a.locationAssignment.Location.StorageModule?.IsControlled ?? false,
										StorageDeviceManufacturer = a.locationAssignment.Location.StorageDevice.Manufacturer,
										Capabilities = (long) a.locationAssignment.Location.StorageDevice.InventoryCapabilities(),
										PackageQuantity = a.locationAssignment.Item.PackageQuantity ?? 1,
										RealQuantity = a.item.InventoryItemAssignment?.RealQuantity,
										Reason = a.item.InventoryItemAssignment?.Reason,
										UnitOfMeasure = a.locationAssignment.Item.Units.DispenseUnit,
										IsModifiedSinceLastInventory = !a.locationAssignment.ChangeReason.HasValue ||
										                               (a.locationAssignment.ChangeReason.Value != Eldatix.TorvaNia.Stock.Lookups.ChangeReason.Inventory),
										LocationPosition = new Dimension()
										{
											X = a.locationAssignment.Location.X,
											Y = a.locationAssignment.Location.Y,
											Z = a.locationAssignment.Location.Z
										},
										LocationDimension = new Dimension()
										{
											X = a.locationAssignment.Location.Dimension?.X,
											Y = a.locationAssignment.Location.Dimension?.Y,
											Z = a.locationAssignment.Location.Dimension?.Z
										},
										HasLotNumbersTracking = a.locationAssignment.Item.HasLotNumbersTracking,
										LotNumber = a.locationAssignment.Item.HasLotNumbersTracking ? a.locationAssignment.LotNumber : null
									};
                                    return clientItem;
								}).ToArray()
					}).ToArray();

			// Group IDs are calculated on the whole device-grouped result before it is returned.
			_locationIteratorService.CalculateGroupIDs(result);

			// Only the non-summary view writes back, because only there does ExpectedQuantity come
			// from the live assignment quantity rather than from the stored inventory value.
			if (!summary)
			{
				UpdateExpectedQuantities(result, inventoriesArray, serializedItemsArray);
			}

			// The result is already an in-memory array; AsQueryable only wraps it.
			return result.AsQueryable();
		}

		/// <summary>
		/// Maps counted client items back to assignments. The client item's Id becomes InventoryId,
		/// since client items built from inventory records carry the inventory Id. The Select is
		/// deferred and runs only when the caller enumerates it.
		/// </summary>
		public IEnumerable<InventoryItemAssignment> Transform(IEnumerable<Contracts.Views.ClientInventoryItem> clientInventoryItems)
		{
			return
				clientInventoryItems.Select(
					clientItem =>
					new InventoryItemAssignment()
					{
						InventoryId = clientItem.Id,
						Version = clientItem.Version,
						Reason = clientItem.Reason,
						RealQuantity = clientItem.RealQuantity,
						SerialNumbers = clientItem.SerialNumbers,
						LotNumber = clientItem.LotNumber
					});
		}

		/// <summary>
		/// Builds client items for existing inventory item assignments joined to their location
		/// assignments. ExpectedQuantity and the stock and device names come from each assignment's
		/// Inventory and its Device. The flat list is given group IDs and then ordered by the
		/// location iterator service.
		/// </summary>
		public IQueryable<Contracts.Views.ClientInventoryItem> Transform(IQueryable<InventoryItemAssignment> assignments,
													IQueryable<ItemLocationAssignmentView> itemLocationAssignmentViews)
		{
			var locale = Thread.CurrentPrincipal.GetLocale();

			// This array also sets the itemIds narrowing threshold, with the same rules as in the
			// device-grouped builder.
			var itemLocationAssignmentViewArray = itemLocationAssignmentViews.ToArray();
			string[] itemIds = null;
			if (itemLocationAssignmentViewArray.Length < 1000)
			{
				itemIds = itemLocationAssignmentViewArray.Select(x => x.ItemId).Distinct().ToArray();
			}

			var translationEntries =
				_itemTranslationRepository.Get()
					.Where(t => t.TranslationEntry.CultureCode == locale || t.TranslationEntry.CultureCode == "Default")
					.Where(
						t =>
							t.Item.Status == ItemStatus.Active
							|| t.Item.Status == ItemStatus.Imported
							|| t.Item.Status == ItemStatus.Failed
							|| t.Item.Status == ItemStatus.Processed
							|| t.Item.Status == ItemStatus.New
					);

			if (itemIds?.Length < 1000)
			{
				translationEntries = translationEntries.Where(t => itemIds.Contains(t.ItemId));
			}

			var translations =
				translationEntries.Select(t => new {t.ItemId, t.TranslationEntry.CultureCode, t.TranslationEntry.Translation}).
					ToLookup(t => new {t.ItemId, t.CultureCode}, t => t.Translation);

			var categories = _itemCategoryRepository.Get().Select(x => new {x.Id, x.Name}).ToLookup(x => x.Id, x => x.Name);

			var itemIdsWithServiceCalibration = itemLocationAssignmentViewArray.Where(x => x.Item.HasServiceCalibration).Select(x => x.ItemId).Distinct()
				.ToArray();

			ILookup<string, string> serviceCodes = null;

			if (itemIdsWithServiceCalibration.Any())
			{
				var serviceCalibrations =
					_serviceCalibrationRepository.Get().Where(x => itemIdsWithServiceCalibration.Contains(x.Item.Id)).Select(x => new {x.Item.Id, x.Code});
				serviceCodes = serviceCalibrations.ToLookup(x => x.Id, x => x.Code);
			}
			var legacyCustomFields = _itemCustomFieldValueService.GetLegacyCustomFields();

			var itemBarCodes =
				_dailyUseCodeEntityRepository.Get()
					.Where(x => x.CodeType == CodeType.CodedItemBarCode && x.EntityType == "Item").ToLookup(x => x.EntityId, x => x.Code);

			// The assignments are enumerated in memory and joined on ItemLocationAssignmentId. An
			// assignment with no matching location view produces no item, and several matches
			// produce several items.
			var clientItems =
				assignments.AsEnumerable()
					.GroupJoin(
						itemLocationAssignmentViewArray,
						item => item.ItemLocationAssignmentId,
						locationAssignment => locationAssignment.Id,
						(item, locationAssignments) => new {item, locationAssignments})
					.SelectMany(a => a.locationAssignments.Select(locationAssignment => new {a.item, locationAssignment})).Select(
						a =>
						{
							// Unlike the device-grouped builder, SerialNumbers comes from the
							// location assignment itself, and RealQuantity and Reason come
							// straight from the inventory item assignment. StorageModuleOrder
							// defaults to 1 when the location has no storage module.
							var clientItem = new Contracts.Views.ClientInventoryItem()
							{
								Id = a.item.Id,
								Version = a.item.Version,
								ExpectedQuantity = a.item.Inventory.ExpectedQuantity,
								ItemId = a.locationAssignment.ItemId,
								ItemExternalId = a.locationAssignment.Item.ExternalId,
								Description = translations[new {a.locationAssignment.ItemId, CultureCode = locale}].FirstOrDefault() ??
								              translations[new {a.locationAssignment.ItemId, CultureCode = "Default"}].FirstOrDefault(),
								OrderCode = a.locationAssignment.Item.VendorItem?.OrderCode,
								ServiceCode = serviceCodes?[a.locationAssignment.ItemId]?.FirstOrDefault(),
								BarCode = a.locationAssignment.Item.VendorItem?.BarCode ?? itemBarCodes[a.locationAssignment.ItemId].FirstOrDefault(),
								CustomFieldValues = a.locationAssignment.Item.CustomFieldValues.ToSFIViews(legacyCustomFields,
									a.locationAssignment.Item.CustomField1, a.locationAssignment.Item.CustomField2, a.locationAssignment.Item.CustomField3),
								ItemType = a.locationAssignment.Item.Type,
								OwnCategory = categories[a.locationAssignment.Item.CategoryId].FirstOrDefault(),
								Vendor = a.locationAssignment.Item.VendorItem?.VendorName,
								Manufacturer = a.locationAssignment.Item.ManufacturerItem?.ManufacturerName,
								StandardCost = a.locationAssignment.Item.StandardCost.GetValueOrDefault(),
								ItemName = a.locationAssignment.Item.Name,
								SerialNumbers =  a.locationAssignment.SerialNumbers,
								IsSerialized = a.locationAssignment.Item.IsSerialized,
								IsAssembly = a.locationAssignment.Item.IsAssembly,
								LastInventory = a.locationAssignment.LastInventory,
								StockLocationRule = a.locationAssignment.Rule,
								Stock = a.item.Inventory.Device.Stock.Name,
								Device = a.item.Inventory.Device.Name,
								StockLocation = a.locationAssignment.Location.DisplayName,
								StockLocationId = a.locationAssignment.Location.Id,
								StorageDevice = a.locationAssignment.Location.StorageDevice.Name,
								StorageDeviceId = a.locationAssignment.Location.StorageDeviceId,
								StorageModule = a.locationAssignment.Location.StorageModule?.Name,
								StorageModuleId = a.locationAssignment.Location.StorageModuleId,
								IsOpenStorageDevice =
									a.locationAssignment.Location.StorageDevice.DeviceType == DeviceType.OpenStorageDevice ||
									a.locationAssignment.Location.StorageDevice.DeviceType == DeviceType.MagicBin,
								IsCoilStorageDevice = a.locationAssignment.Location.StorageDevice.DeviceType == DeviceType.MagicBin,
								IsControlledStorageModule = a.locationAssignment.Location.StorageModule?.IsControlled ?? false,
								StorageDeviceManufacturer = a.locationAssignment.Location.StorageDevice.Manufacturer,
								StorageModuleOrder = a.locationAssignment.Location.StorageModule?.Order ?? 1,
								Capabilities = (long) a.locationAssignment.Location.StorageDevice.InventoryCapabilities(),
								PackageQuantity = a.locationAssignment.Item.PackageQuantity ?? 1,
								RealQuantity = a.item.RealQuantity,
								Reason = a.item.Reason,
								UnitOfMeasure = a.locationAssignment.Item.Units.DispenseUnit,
								IsModifiedSinceLastInventory = !a.locationAssignment.ChangeReason.HasValue ||
								                               (a.locationAssignment.ChangeReason.Value != Eldatix.TorvaNia.Stock.Lookups.ChangeReason.Inventory),
								LocationPosition = new Dimension()
								{
									X = a.locationAssignment.Location.X,
									Y = a.locationAssignment.Location.Y,
									Z = a.locationAssignment.Location.Z
								},
								LocationDimension = new Dimension()
								{
									X = a.locationAssignment.Location.Dimension?.X,
									Y = a.locationAssignment.Location.Dimension?.Y,
									Z = a.locationAssignment.Location.Dimension?.Z
								},
								HasLotNumbersTracking = a.locationAssignment.Item.HasLotNumbersTracking,
								LotNumber = a.locationAssignment.Item.HasLotNumbersTracking ? a.locationAssignment.LotNumber : null
							};
                            return clientItem;
						}).ToArray();

			// Group IDs must be set before ordering, and the ordered sequence is what is returned.
			_locationIteratorService.CalculateGroupIDs(clientItems);

			return _locationIteratorService.OrderInventories(clientItems).AsQueryable();
		}

		/// <summary>
		/// Builds client items directly from location assignments, with no inventory record. Id and
		/// Version are the assignment's own, ExpectedQuantity is its current Quantity, and
		/// RealQuantity and Reason are left unset.
		/// </summary>
		public IQueryable<Contracts.Views.ClientInventoryItem> Transform(IQueryable<ItemLocationAssignmentView> assignments)
		{
			var locale = Thread.CurrentPrincipal.GetLocale();

			var assignmentArray = assignments.ToArray();

			string[] itemIds = null;
			if (assignmentArray.Length < 1000)
			{
				itemIds = assignmentArray.Select(x => x.ItemId).Distinct().ToArray();
			}

			var translationEntries = _itemTranslationRepository.Get()
					.Where(t => t.TranslationEntry.CultureCode == locale || t.TranslationEntry.CultureCode == "Default")
					.Where(t => t.Item.Status == ItemStatus.Active
							|| t.Item.Status == ItemStatus.Imported
							|| t.Item.Status == ItemStatus.Failed
							|| t.Item.Status == ItemStatus.Processed
							|| t.Item.Status == ItemStatus.New
					);

			if (itemIds?.Length < 1000)
			{
				translationEntries = translationEntries.Where(t => itemIds.Contains(t.ItemId));
			}

			var translations =
				translationEntries.Select(t => new { t.ItemId, t.TranslationEntry.CultureCode, t.TranslationEntry.Translation })
				.ToLookup(t => new { t.ItemId, t.CultureCode }, t => t.Translation);

			var categories = _itemCategoryRepository.Get().Select(x => new { x.Id, x.Name }).ToLookup(x => x.Id, x => x.Name);

			var itemIdsWithServiceCalibration = assignmentArray.Where(x => x.Item.HasServiceCalibration).Select(x => x.ItemId).Distinct().ToArray();

			ILookup<string, string> serviceCodes = null;

			if (itemIdsWithServiceCalibration.Any())
			{
				var serviceCalibrations =
					_serviceCalibrationRepository.Get().Where(x => itemIdsWithServiceCalibration.Contains(x.Item.Id)).Select(x => new { x.Item.Id, x.Code });
				serviceCodes = serviceCalibrations.ToLookup(x => x.Id, x => x.Code);
			}
			var legacyCustomFields = _itemCustomFieldValueService.GetLegacyCustomFields();

			var itemBarCodes =
				_dailyUseCodeEntityRepository.Get()
					.Where(x => x.CodeType == CodeType.CodedItemBarCode && x.EntityType == "Item")
					.ToLookup(x => x.EntityId, x => x.Code);

			// IsSerialized here is true only when the assignment has at least one serial number,
			// whereas the other builders copy the item's IsSerialized flag. Stock and device names
			// are reached through the location's storage device.
			var clientItems = assignmentArray
				.Select(
				assignment => new Contracts.Views.ClientInventoryItem()
				{
					Id = assignment.Id,
					Version = assignment.Version,
					ExpectedQuantity = assignment.Quantity,
					ItemId = assignment.ItemId,
					ItemExternalId = assignment.Item.ExternalId,
					Description = translations[new {assignment.ItemId, CultureCode = locale}].FirstOrDefault() ??
					              translations[new {assignment.ItemId, CultureCode = "Default"}].FirstOrDefault(),
					OrderCode = assignment.Item.VendorItem?.OrderCode,
					ServiceCode = serviceCodes?[assignment.ItemId]?.FirstOrDefault(),
					BarCode = assignment.Item.VendorItem?.BarCode ?? itemBarCodes[assignment.ItemId].FirstOrDefault(),
					CustomFieldValues = assignment.Item.CustomFieldValues.ToSFIViews(legacyCustomFields,
									assignment.Item.CustomField1, assignment.Item.CustomField2, assignment.Item.CustomField3),
					ItemType = assignment.Item.Type,
					OwnCategory = categories[assignment.Item.CategoryId].FirstOrDefault(),
					Vendor = assignment.Item.VendorItem?.VendorName,
					Manufacturer = assignment.Item.ManufacturerItem?.ManufacturerName,
					StandardCost = assignment.Item.StandardCost.GetValueOrDefault(),
					ItemName = assignment.Item.Name,
					SerialNumbers = assignment.SerialNumbers,
					IsSerialized = assignment.SerialNumbers?.Any() ?? false,
					IsAssembly = assignment.Item.IsAssembly,
					LastInventory = assignment.LastInventory,
					StockLocationRule = assignment.Rule,
					Stock = assignment.Location.StorageDevice.Device.Stock.Name,
					Device = assignment.Location.StorageDevice.Device.Name,
					StockLocation = assignment.Location.DisplayName,
					StockLocationId = assignment.Location.Id,
					StorageDevice = assignment.Location.StorageDevice.Name,
					StorageDeviceId = assignment.Location.StorageDeviceId,
					StorageModule = assignment.Location.StorageModule?.Name,
					StorageModuleId = assignment.Location.StorageModuleId,
					IsOpenStorageDevice =
						assignment.Location.StorageDevice.DeviceType == DeviceType.OpenStorageDevice ||
						assignment.Location.StorageDevice.DeviceType == DeviceType.MagicBin,
					IsCoilStorageDevice = assignment.Location.StorageDevice.DeviceType == DeviceType.MagicBin,
					IsControlledStorageModule = assignment.Location.StorageModule?.IsControlled ?? false,
					StorageDeviceManufacturer = assignment.Location.StorageDevice.Manufacturer,
					StorageModuleOrder = assignment.Location.StorageModule?.Order ?? 1,
					Capabilities = (long) assignment.Location.StorageDevice.InventoryCapabilities(),
					PackageQuantity = assignment.Item.PackageQuantity ?? 1,
					UnitOfMeasure = assignment.Item.Units.DispenseUnit,
					IsModifiedSinceLastInventory = !assignment.ChangeReason.HasValue ||
					                               (assignment.ChangeReason.Value != Eldatix.TorvaNia.Stock.Lookups.ChangeReason.Inventory),
					LocationPosition = new Dimension()
					{
						X = assignment.Location.X,
						Y = assignment.Location.Y,
						Z = assignment.Location.Z
					},
					LocationDimension = new Dimension()
					{
						X = assignment.Location.Dimension?.X,
						Y = assignment.Location.Dimension?.Y,
						Z = assignment.Location.Dimension?.Z
					},
					HasLotNumbersTracking = assignment.Item.HasLotNumbersTracking,
					LotNumber = assignment.Item.HasLotNumbersTracking ? assignment.LotNumber : null
				}).ToArray();

			// As in the other builders, the location iterator service first assigns group IDs and
			// then produces the ordered sequence that is returned.
			_locationIteratorService.CalculateGroupIDs(clientItems);

			return _locationIteratorService.OrderInventories(clientItems).AsQueryable();
		}

		/// <summary>
		/// Writes expected quantities back to inventory records that appear in the client result.
		/// It changes only the Inventory entities and the repository; the returned client items
		/// keep the quantities they were built with.
		/// </summary>
		private void UpdateExpectedQuantities(Contracts.Views.ClientInventory[] clientInventories, Inventory[] inventories, ILookup<string, (string SerialNumber, string LocationId)> serializedItems)
		{
			// Client item Ids must be unique across all devices, because ToDictionary throws if
			// two items share an Id. This can happen when one inventory record joined more than
			// one assignment.
			var clientInventoryItems = clientInventories.SelectMany(x => x.InventoryItems).ToDictionary(
				x => x.Id,
				y => new {y.ExpectedQuantity, y.ItemId, y.StockLocationId, y.IsSerialized});
			foreach (var inventory in inventories)
			{
				// Records filtered out of the non-summary view, such as those that already have a
				// real quantity, are not in the dictionary and are left unchanged.
				if (clientInventoryItems.ContainsKey(inventory.Id))
				{
					var clientQuantity = clientInventoryItems[inventory.Id];
					// For a serialized item, the expected quantity is the number of its serial
					// instances at the client item's stock location. For example, if three serials
					// exist and two are at that location, expected is 2; a stored value of 5 is
					// then set to 2 and saved.
					if (clientQuantity.IsSerialized)
					{
						var expected = serializedItems[clientQuantity.ItemId].Where(x => x.LocationId == clientQuantity.StockLocationId).Count();
						if (inventory.ExpectedQuantity != expected)
						{
							inventory.ExpectedQuantity = expected;
							_inventoryRepository.Update(inventory, inventory.Id);
						}
					}
					else
					{
						// For a non-serialized item, the expected quantity is the client item's
						// value, which is the assignment quantity in this mode. Update is called
						// only when the value differs, so unchanged records cause no repository
						// write.
						if (inventory.ExpectedQuantity != clientQuantity.ExpectedQuantity)
						{ 
							inventory.ExpectedQuantity = clientQuantity.ExpectedQuantity;
							_inventoryRepository.Update(inventory, inventory.Id);
						}
					}
				}
			}
		}
	}
}
