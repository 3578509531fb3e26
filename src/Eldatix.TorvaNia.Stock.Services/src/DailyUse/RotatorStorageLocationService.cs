/*
 * Manages the storage locations of a rotating storage device. Each location covers a run of slots
 * (positions) in a storage module; heights are stored in millimetres but shown to callers as
 * position counts. GetList builds views for a module and its connected module. It attaches the
 * assigned items the current principal may read and trims heights so that no location runs past
 * position 60. Add and Update find existing locations whose slot ranges overlap the new one,
 * removing their item assignments through the base class and deleting them before the new entity
 * is saved.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Application.Security.Contracts;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
	public class RotatorStorageLocationService : LocationAssignmentsServiceBase, IRotatorStorageLocationService
	{
		private readonly IDailyUseStockLocationService _stockLocationService;
		private readonly IDailyUseCodeEntityRepository _dailyUseCodeEntityRepository;
		private readonly IDailyUseStorageModuleService _storageModuleService;
		private readonly IDailyUseItemLocationAssignmentService _itemLocationAssignmentService;
		private readonly IDailyUseItemCustomFieldValueService _itemCustomFieldValueService;
		private readonly IAccessControlProvider _accessControlProvider;

		/// <summary>
		/// One slot is 25.4 mm and both conversions round, so 3 positions become 76.2, stored as 76
		/// mm, and 76 / 25.4 = 2.99 rounds back to 3.
		/// </summary>
		public static readonly decimal PositionHeightMM = 25.4M;

		public RotatorStorageLocationService(
			IDailyUseStockLocationService stockLocationService,
			IDailyUseStorageModuleService storageModuleService,
			IDailyUseItemLocationAssignmentService itemLocationAssignmentService,
			IWithdrawService withdrawService,
			IDailyUseItemCustomFieldValueService itemCustomFieldValueService,
			IDailyUseCodeEntityRepository dailyUseCodeEntityRepository, IAccessControlProvider accessControlProvider) : base(itemLocationAssignmentService, withdrawService)
		{
			_stockLocationService = stockLocationService;
			_storageModuleService = storageModuleService;
			_itemLocationAssignmentService = itemLocationAssignmentService;
			_dailyUseCodeEntityRepository = dailyUseCodeEntityRepository;
			_accessControlProvider = accessControlProvider;
			_itemCustomFieldValueService = itemCustomFieldValueService;
		}

		public IEnumerable<RotatorStorageLocationView> GetList(string storageModuleId, string deviceId)
		{
			// The locale is read once and used to pick each item's description, falling back to
			// the "Default" culture entry.
			var locale = Thread.CurrentPrincipal.GetLocale();
			// This query is lazy. TransformToView reads Z and Dimension.Y through .Value, so every
			// location listed must have both set.
			var result = _stockLocationService
				.GetEntitiesViews(deviceId)
				.Where(x => x.StorageModuleId == storageModuleId)
				.Select(x => TransformToView(x));

			var storageModule = _storageModuleService
				.GetEntitiesViews(deviceId)
				.Where(x => x.Id == storageModuleId)
				.FirstOrDefault();

			// Locations of a connected module are appended, so both modules of a pair appear in
			// one list.
			if (storageModule != null && !string.IsNullOrEmpty(storageModule.ConnectedModuleId))
			{
				result = result.Concat(
					_stockLocationService
						.GetEntitiesViews(deviceId)
						.Where(x => x.StorageModuleId == storageModule.ConnectedModuleId)
						.Select(x => TransformToView(x)));

			}

			var itemLocationAssignments = _itemLocationAssignmentService
				.GetEntitiesIncludedViews(deviceId).ToList();
			var legacyCustomFields = _itemCustomFieldValueService.GetLegacyCustomFields();
			// A lookup yields an empty sequence for a missing key, so an item with no bar code
			// record gets null here rather than an exception.
			var itemBarCodes = _dailyUseCodeEntityRepository.Get().Where(x => x.CodeType == Lookups.CodeType.BarCode && x.EntityType == nameof(Item))
				.ToLookup(x => x.EntityId, x => x.Code);
				 
			List<RotatorStorageLocationView> locationsView = new List<RotatorStorageLocationView>();

			foreach (var location in result)
			{
				// Grouping by ItemId makes an item that is assigned several times to one location
				// appear once.
				var assignments = itemLocationAssignments.Where(assignment => assignment.LocationId == location.Id).GroupBy(x => x.ItemId);
				// This Select is deferred, so the access checks and view building run only when
				// the caller enumerates AccessibleAssignedItems.
				location.AccessibleAssignedItems = assignments
					.Where(assignmentGroup => _accessControlProvider.CheckAccess(Thread.CurrentPrincipal, "Item", "Get", assignmentGroup.Key))
					.Select(assignment =>
				{
					var item = assignment.First().Item;
					return new ItemIdentificationView
					{
						ItemExternalId = item.ExternalId,
						ItemName = item.Name,
						ItemType = item.Type,
						CustomFieldValues = item.CustomFieldValues.ToSFIViews(legacyCustomFields, item.CustomField1, item.CustomField2, item.CustomField3),
						Description = item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == locale)?.TranslationEntry.Translation ??
						item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == "Default")?.TranslationEntry.Translation,
						Manufacturer = item.ManufacturerItem?.ManufacturerName,
						Vendor = item.VendorItem?.VendorName,
						OwnCategory = item.Category?.Name,
						PackageQuantity = item.PackageQuantity,
						OrderCode = item.VendorItem?.OrderCode,
						BarCode = item.VendorItem?.BarCode ?? itemBarCodes[item.Id].FirstOrDefault(),
						ServiceCode = item.HasServiceCalibration ? item.ServiceCalibration.Code : null,
					};
				});

				// The count includes items the principal cannot access, because it counts the
				// groups before the access filter.
				location.AssignedItemCount = assignments.Count();

				// TransformToView leaves Height in millimetres, and it is converted to positions
				// here.
				location.Height = ConvertMMToPositions(location.Height);

				// This trims the location so that Index + Height is at most 60; for example, Index
				// 58 with Height 4 is cut to 2.
				while(location.Index + location.Height > 60)
				{
					location.Height -= 1;
				}

				locationsView.Add(location);
			}

			return locationsView;
		}

		public RotatorStorageLocationView Add(RotatorStorageLocationView entity, string deviceId)
		{
			// Returns null when the module is not found for this device.
			string storageDeviceId = GetStorageDevice(entity.StorageModuleId, deviceId);

			entity = AddInternal(entity, deviceId, storageDeviceId);

			return entity;
		}

		private RotatorStorageLocationView AddInternal(RotatorStorageLocationView entity, string deviceId, string storageDeviceId)
		{
			var overlappedLocations = GetOverlappedLocations(entity, deviceId);

			if (overlappedLocations != null && overlappedLocations.Count() > 0)
			{
				RemoveStockLocationAssignments(overlappedLocations, deviceId);
			}

			foreach (var location in overlappedLocations)
			{
				_stockLocationService.Delete(location.Id);
			}

			// TransformToEntity writes a new GUID into entity.Id when it is blank, so the returned
			// view carries the saved id.
			_stockLocationService.Add(TransformToEntity(entity, storageDeviceId));

			return entity;
		}

		public RotatorStorageLocationView Update(RotatorStorageLocationView entity, string deviceId)
		{
			string storageDeviceId = GetStorageDevice(entity.StorageModuleId, deviceId);

			// The location being updated is excluded so that it is not deleted as overlapping
			// itself.
			var overlappedLocations = GetOverlappedLocations(entity, deviceId).Where(x => x.Id != entity.Id).ToArray();

			if (overlappedLocations != null && overlappedLocations.Count() > 0)
			{
				RemoveStockLocationAssignments(overlappedLocations, deviceId);
			}

			foreach (var location in overlappedLocations)
			{
				_stockLocationService.Delete(location.Id);
			}

			_stockLocationService.Update(TransformToEntity(entity, storageDeviceId), entity.Id);

			return entity;
		}

		public bool Delete(string id, string deviceId)
		{
			// Assignments are removed before the location itself, so none are left pointing at a
			// deleted location.
			var locationToDelete = _stockLocationService.GetEntitiesViews(deviceId).Where(x => x.Id == id).FirstOrDefault();
			RemoveStockLocationAssignments(new[] { locationToDelete }, deviceId);

			return _stockLocationService.Delete(id);
		}

		private IEnumerable<StockLocationView> GetOverlappedLocations(RotatorStorageLocationView locationView, string deviceId)
		{
			// The range is inclusive: Index 10 with Height 3 gives slots 10 to 12.
			var range = (first: locationView.Index, last: locationView.Index + locationView.Height - 1);

			var locations = _stockLocationService.GetEntitiesViews(deviceId)
				.Where(x => x.StorageModuleId == locationView.StorageModuleId && StockLocationComparer(x, range)).ToArray();

			// Only through locations also clear overlapping slots in the connected module.
			if (locationView.IsThrough)
			{
				string connectedModuleId = _storageModuleService.GetEntitiesViews(deviceId).Where(x => x.Id == locationView.StorageModuleId).Select(x => x.ConnectedModuleId).FirstOrDefault();

				locations = locations.Concat(_stockLocationService.GetEntitiesViews(deviceId).Where(x => x.StorageModuleId == connectedModuleId && StockLocationComparer(x, range))).ToArray();
			}

			return locations;
		}

		private bool StockLocationComparer(StockLocationView location, (int first, int last) range)
		{
			// A location without a position or a height is never treated as overlapping.
			if (!location.Z.HasValue || !location.Dimension.Y.HasValue) return false;
			var height = ConvertMMToPositions(location.Dimension.Y.Value);

			// Covers a location that starts inside the range.
			if(location.Z >= range.first && location.Z <= range.last) return true;

			// Covers a location that starts before the range and reaches into it; Z = 8 with 76 mm
			// (3 slots) spans 8 to 10 and overlaps a range that starts at 10.
			if(location.Z < range.first && location.Z + height - 1 >= range.first) return true;

			return false;
		}

		public static int ConvertPositionsToMM(int positionCount)
		{
			var result = (int)Math.Round(positionCount * PositionHeightMM, 0);
			return result;
		}

		public static int ConvertMMToPositions(int heightMM)
		{
			// Decimal division followed by Math.Round's default banker's rounding, so an exact .5
			// goes to the even neighbour.
			var result = (int)Math.Round(heightMM / PositionHeightMM, 0);
			return result;
		}

		private string GetStorageDevice(string storageModuleId, string deviceId)
		{
			return _storageModuleService
				.GetEntitiesViews(deviceId)
				.Where(x => x.Id == storageModuleId)
				.Select(x => x.StorageDeviceId)
				.FirstOrDefault();
		}

		/// <summary>
		/// Converts the position-based view into an entity stored in millimetres, with Index stored
		/// as Z; it also changes the passed view by assigning its Id when that is blank.
		/// </summary>
		private DailyUseStockLocation TransformToEntity(RotatorStorageLocationView view, string storageDeviceId)
		{
			if (string.IsNullOrWhiteSpace(view.Id))
			{
				view.Id = Guid.NewGuid().ToString();
			}

			return new DailyUseStockLocation
			{
				Id = view.Id,
				Name = view.Name,
				StorageDeviceId = storageDeviceId,
				StorageModuleId = view.StorageModuleId,
				Dimension = new Dimension
				{
					Y = ConvertPositionsToMM(view.Height)   //Store value in MM
				},
				Z = view.Index,
				IsThrough = view.IsThrough
			};
		}

		/// <summary>
		/// Height is copied still in millimetres, and a missing Version becomes 1.
		/// </summary>
		private RotatorStorageLocationView TransformToView(StockLocationView entity)
		{
			var view = new RotatorStorageLocationView
			{
				Id = entity.Id,
				Name = entity.Name,
				Version = entity.Version.GetValueOrDefault(1),
				StorageModuleId = entity.StorageModuleId,
				AssignedItemCount = 0,
				Height = entity.Dimension.Y.Value,
				Index = entity.Z.Value,
				IsThrough = entity.IsThrough
			};

			return view;
		}
	}
}
