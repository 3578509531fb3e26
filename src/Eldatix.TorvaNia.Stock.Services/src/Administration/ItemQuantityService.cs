/*
 * Computes how many units of an item sit on a device for service, and builds flat
 * location-assignment views for ordering. It reads location assignments, serialized instances and
 * storage devices through the injected repositories. Each view method narrows an assignment query
 * with optional stock, vendor and device filters, projects it to a small shape and loads it. It
 * then fills stock and device ids from a dictionary of every storage device. The service-oriented
 * code treats an assignment as service stock when its rule is Service or when a serialized
 * instance in Called status sits at that location.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
	public class ItemQuantityService : IItemQuantityService
	{
		private readonly IItemRepository _itemRepository;
		private readonly ISerializedItemInstanceRepository _serializedItemInstanceRepository;
		private readonly IItemLocationAssignmentRepository _itemLocationAssignmentRepository;
		private readonly IStorageDeviceRepository _storageDeviceRepository;

		public ItemQuantityService(
			IItemRepository itemRepository,
			ISerializedItemInstanceRepository serializedItemInstanceRepository,
			IItemLocationAssignmentRepository itemLocationAssignmentRepository,
			IStorageDeviceRepository storageDeviceRepository)
		{
			_itemLocationAssignmentRepository = itemLocationAssignmentRepository;
			_storageDeviceRepository = storageDeviceRepository;

			_itemRepository = itemRepository;
			_serializedItemInstanceRepository = serializedItemInstanceRepository;
		}

		/// <summary>
		/// Adds three counts for one item on one device. The first is Called serialized instances
		/// at any of the item's locations there. The second is the stored Quantity of Service-rule
		/// assignments. The third is non-Called instances at Service-rule locations. A null
		/// serialNumber matches every serial. Example: location A (Service, Quantity 2) holds one
		/// non-Called instance and location B (other rule) holds one Called instance, giving 1 + 2
		/// + 1 = 4.
		/// </summary>
		public int GetItemQuantityOnDeviceForService(string itemId, string deviceId, string serialNumber)
		{
			var item = _itemRepository.Get().FirstOrDefault(i => i.Id == itemId);

			// The device is reached through the location's storage device, so only assignments
			// placed on that device are counted.
			var locations = _itemLocationAssignmentRepository.Get().Where(l => l.Location.StorageDevice.DeviceId == deviceId && l.ItemId == itemId).ToArray();
			if (locations == null)
			{
				return 0;
			}
			var serviceLocations = locations.Where(l => l.Rule == LocationAssignmentRule.Service).ToArray();
			var locationsIds = locations.Select(x => x.LocationId).Distinct().ToArray();
			// DefaultIfEmpty(0) keeps the quantity part at 0 when the item has no Service-rule
			// assignment on the device.
			var commonQuantity =
				_serializedItemInstanceRepository.Get().Count(i => 
						i.ItemId == itemId && (serialNumber == null || i.SerialNumber == serialNumber) && i.InstanceStatus == SerializedInstanceStatus.Called && locationsIds.Contains(i.StockLocationId)) +
				serviceLocations.Select(q => q.Quantity).DefaultIfEmpty(0).Select(q => q).Sum();
			// This count takes only non-Called instances, while the first count takes only Called
			// ones, so no instance is counted twice.
			var serializedLocationsIds = serviceLocations.Select(x => x.LocationId).Distinct().ToArray();

			var serviceSerializedQuantity =
				_serializedItemInstanceRepository.Get().Count(i =>
					i.ItemId == itemId && (serialNumber == null || i.SerialNumber == serialNumber) && i.InstanceStatus != SerializedInstanceStatus.Called && serializedLocationsIds.Contains(i.StockLocationId));


			var quantity = commonQuantity + serviceSerializedQuantity;

			return quantity;
		}

		/// <summary>
		/// Starts from assignments of items with service calibration. A null or empty filter list
		/// applies no filter, and non-empty lists are combined with AND.
		/// </summary>
		public IReadOnlyCollection<OrderingLocationAssignmentView> GetItemLocationAssignmentForService(
			IEnumerable<string> stockIds,
			IEnumerable<string> serviceVendorIds,
			IEnumerable<string> deviceIds)
		{
			var query = _itemLocationAssignmentRepository.Get().Where(i => i.Item.HasServiceCalibration);

			if (stockIds?.Any() == true)
			{
				query = query.Where(l => stockIds.Contains(l.Location.StorageDevice.Device.StockId));
			}

			if (serviceVendorIds != null && serviceVendorIds.Any())
			{
				query = query.Where(l => serviceVendorIds.Contains(l.Item.ServiceCalibration.ServiceVendorId));
			}
			if (deviceIds != null && deviceIds.Any())
			{
				query = query.Where(l => deviceIds.Contains(l.Location.StorageDevice.DeviceId));
			}

			// Projecting before ToArray fetches only the columns the view needs; the
			// Service-or-Called check below then runs in memory.
			var locations = query.Select(x => new
			{
				x.Id,
				x.ItemId,
				x.LocationId,
				x.Quantity,
				x.Rule,
				x.Location.StorageDeviceId,
				VendorId = x.Item.VendorItem.VendorId,  
				ServiceVendorId = x.Item.ServiceCalibration.ServiceVendorId
			}).ToArray();

			// Holds an (item id, location id) pair for every Called instance of any item, and
			// duplicates collapse. AsEnumerable makes the tuples get built after the query runs.
			var serializedInstances = new HashSet<(string, string)>(_serializedItemInstanceRepository
				.Get()
				.Where(x => x.InstanceStatus == SerializedInstanceStatus.Called)
				.Select(x => new { x.ItemId, x.StockLocationId })
				.AsEnumerable()
				.Select(x => (x.ItemId, x.StockLocationId)));

			// Every storage device is loaded and keyed by Id. An assignment whose storage device
			// is absent gets null StockId and DeviceId in its view.
			var storageDevices = _storageDeviceRepository.Get().Select(x => new { x.Id, x.DeviceId, StockId = x.Device.StockId }).ToDictionary(x => x.Id, x => x);

			var res = locations
				.Where(l => { return l.Rule == LocationAssignmentRule.Service || serializedInstances.Contains((l.ItemId, l.LocationId)); }) 
				.Select(x => new
				{
					Assignment = x,
					StorageDevice = storageDevices.TryGetValue(x.StorageDeviceId, out var storageDeviceInfo) ? storageDeviceInfo : null,
				})
				.Select(x =>
						new OrderingLocationAssignmentView
						{
							Id = x.Assignment.Id,
							ItemId = x.Assignment.ItemId,
							LocationId = x.Assignment.LocationId,
							StockId = x.StorageDevice?.StockId,
							DeviceId = x.StorageDevice?.DeviceId,
							VendorId = x.Assignment.VendorId,
							ServiceVendorId = x.Assignment.ServiceVendorId,
							Quantity = x.Assignment.Quantity,
							Rule = x.Assignment.Rule
						}).ToArray();

			return res;
		}

		/// <summary>
		/// Includes assignments of items that are Approved or pending validation, calibration or
		/// commissioning. ServiceVendorId is copied only when the item has service calibration, and
		/// is null otherwise.
		/// </summary>
		public IReadOnlyCollection<OrderingLocationAssignmentView> GetItemLocationAssignments(
			IEnumerable<string> stockIds,
			IEnumerable<string> vendorIds,
			IEnumerable<string> deviceIds)
		{
			var query = _itemLocationAssignmentRepository.Get().Where(x => x.Item.Status == ItemStatus.Approved || x.Item.Status == ItemStatus.PendingValidation || x.Item.Status == ItemStatus.PendingCalibration ||  x.Item.Status == ItemStatus.PendingCommissioning);

			if (stockIds?.Any() == true)
			{
				query = query.Where(l => stockIds.Contains(l.Location.StorageDevice.Device.StockId));
			}

			if (vendorIds != null && vendorIds.Any())
			{
				// Here the vendor filter matches the vendor item's vendor, whereas the service
				// method filters on the service calibration's vendor.
				query = query.Where(l => vendorIds.Contains(l.Item.VendorItem.VendorId));
			}

			if (deviceIds != null && deviceIds.Any())
			{
				query = query.Where(l => deviceIds.Contains(l.Location.StorageDevice.DeviceId));
			}

			var locations = query.Select(x => new
			{
				x.Id,
				x.ItemId,
				x.LocationId,
				x.Quantity,
				x.Rule,
				x.Location.StorageDeviceId,
				x.Item.HasServiceCalibration,
				VendorId = x.Item.VendorItem.VendorId,
				ServiceVendorId = x.Item.ServiceCalibration.ServiceVendorId,
			}).ToArray();

			var storageDevices = _storageDeviceRepository.Get().Select(x => new { x.Id, x.DeviceId, StockId = x.Device.StockId }).ToDictionary(x => x.Id, x => x);

			var res = locations
				.Select(x => new
				{
					Assignment = x,
					StorageDevice = storageDevices.TryGetValue(x.StorageDeviceId, out var storageDeviceInfo) ? storageDeviceInfo : null,
				})
				.Select(x =>
					new OrderingLocationAssignmentView
					{
						Id = x.Assignment.Id,
						ItemId = x.Assignment.ItemId,
						LocationId = x.Assignment.LocationId,
						StockId = x.StorageDevice?.StockId,
						DeviceId = x.StorageDevice?.DeviceId,
						VendorId = x.Assignment.VendorId,
						ServiceVendorId = x.Assignment.HasServiceCalibration ? x.Assignment.ServiceVendorId : null,
						Quantity = x.Assignment.Quantity,
						Rule = x.Assignment.Rule
					}).ToArray();

			return res;
		}
	}
}
