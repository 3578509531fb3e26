/*
 * Builds the device views for daily use by reading devices, stock locations, storage devices and
 * modules, device ACL entries and the global settings row, then joining them in memory. Each
 * method materializes its repository data first and then shapes each device row through
 * ObjectDeepCopier.Default.Copy into a DeviceInfoView, filling derived fields afterwards.
 * GetDevicesView also calls GetActiveCASet once per device, so every device adds one extra
 * repository query. The class holds only the injected services and keeps no mutable state between
 * calls.
 */
using Eldatix.TorvaNia.Domain.Model.AccessControl;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
	public class DeviceViewService : IDeviceViewService
	{
		/// <summary>
		/// A device whose latest sync is more than this many days old is flagged as outdated, and
		/// the value is also sent to clients as OutdatedAfterDays.
		/// </summary>
		private const int NumberOfDaysWithoutSync = 30;

		private readonly IDailyUseStockLocationService _stockLocationService;
		private readonly IDeviceRepository _repository;
		private readonly IDeviceAclRepository _deviceAclRepository;
		private readonly IStorageDeviceRepository _storageDeviceRepository;
		private readonly IDailyUseStorageModuleService _storageModuleService;
		private readonly ISettingsViewRepository _settings;

		public DeviceViewService(IDailyUseStockLocationService stockLocationService,
			IDailyUseStorageModuleService storageModuleService,
			IDeviceRepository repository,
			IDeviceAclRepository deviceAclRepository,
			IStorageDeviceRepository storageDeviceRepository,
			ISettingsViewRepository settings)
		{
			_stockLocationService = stockLocationService;
			_storageModuleService = storageModuleService;
			_repository = repository;
			_deviceAclRepository = deviceAclRepository;
			_storageDeviceRepository = storageDeviceRepository;
			_settings = settings;
		}

		public IQueryable<DeviceInfoView> GetDevicesView()
		{
			var now = DateTime.UtcNow;
			// Locations are materialized once so that both lookups below, and every device, reuse
			// the same array without querying again.
			var locations = _stockLocationService.GetEntitiesViews(null).ToArray();

			// A lookup returns an empty sequence for a missing key, so a storage device or module
			// with no locations reports HasStockLocations false and a count of zero.
			var locationStorageDeviceLookup = locations.ToLookup(x => x.StorageDeviceId);
			var locationStorageModuleLookup = locations.ToLookup(x => x.StorageModuleId);
			var storageDevicesLookup = _storageDeviceRepository.Get().ToLookup(x => x.DeviceId);
			// Only the fields the nested module view needs are kept, grouped by their storage
			// device.
			var storageModulesLookup = _storageModuleService.GetEntitiesViews(null)
				.Select(x => new
				{
					x.StorageDeviceId,
					x.Id,
					x.Name,
					x.Address,
					x.IsControlled
				})
				.ToLookup(x => x.StorageDeviceId);

			var deviceAclLookup = _deviceAclRepository.Get().ToLookup(x => x.DeviceId);
			// Single requires exactly one settings row and throws if there are none or several.
			var settings = _settings.Get().Single();

			var cloudShowNewsfeed = settings.CloudDeviceShowNewsfeed;
			var cloudAutoLogout = settings.CloudDeviceAutoLogout;
			var cloudInactivityTime = settings.CloudDeviceInactivityLogoutTime;

			// Cloud devices take inactivity time, auto-logout and newsfeed from the global
			// settings, while other devices use their own settings with defaults of int.MaxValue,
			// false and false. The query is materialized by ToArray before the in-memory steps.
			var devices = _repository.Get().Select(x => new
			{
				x.Id,
				x.Name,
				x.DeviceInformation.LastSynchronizedOn,
				x.DeviceInformation.ApChangesLastSynchronizedOn,
				x.DeviceInformation.SfiChangesLastSynchronizedOn,
				OutdatedAfterDays = NumberOfDaysWithoutSync,
				StockName = x.Stock.Name,
				StockType = x.Stock.Type,
				IsItemFirst = (int)x.DeviceSettings.PickingFlow == 1,
				AllowEditPickQuantity = x.DeviceSettings.IsQuantityChangeAllowed,
				IsPackageQuantityPicking = (QuantityType?)x.DeviceSettings.PickQuantityType == QuantityType.Package,
				DefaultPickQuantity = x.DeviceSettings.DefaultPickQuantity ?? 1,
				TimeForLogout = x.IsCloud ? cloudInactivityTime : x.DeviceSettings.TimeForLogout ?? int.MaxValue,
				ShouldAutoLogout = x.IsCloud ? cloudAutoLogout : x.DeviceSettings.ShouldAutoLogout ?? false,
				ShowPrices = x.DeviceSettings.ArePricesShown,
				ShowOccupiedLocations = x.DeviceSettings.ShowOccupiedLocationsDuringAssign,
				IsNewsFeedEnabled = x.IsCloud ? cloudShowNewsfeed : x.DeviceSettings.IsNewsFeedShown ?? false,
				IsLocked = x.DeviceInformation.Status != DeviceStatus.Active && x.DeviceInformation.Status != DeviceStatus.Unknown,
				TeamviewerID = x.DeviceInformation.RemoteControlInformation,
				IsCloud = x.IsCloud,
				x.DeviceSettings.ShouldAutoUpdate,
				x.DeviceSettings.AutoUpdateAtHours,
				x.DeviceSettings.AutoUpdateAtMinutes,
				x.DeviceSettings.AuthenticationType,
				x.DeviceSettings.Language,
				x.DeviceSettings.DefaultItemView,
				x.DeviceSettings.ShowPriceAs,
				ShowCategoryFilter = x.DeviceSettings.ShouldShowCategoryFilter
			}).ToArray().Select(x =>
			{
				var item = ObjectDeepCopier.Default.Copy<DeviceInfoView>(x);
				// Takes the latest of the three sync timestamps, skipping nulls; if all are null,
				// DefaultIfEmpty supplies one null and Max returns null. Values null, day 3 and
				// day 5 give day 5.
				item.LastSynchronizedOn = new[] { x.LastSynchronizedOn, x.ApChangesLastSynchronizedOn, x.SfiChangesLastSynchronizedOn }
					.Where(d => d.HasValue).DefaultIfEmpty().Max();

				// Issues a separate query for this device; true when the resolved set id is
				// neither null nor empty.
				item.HasCostAllocationsEnabled = !string.IsNullOrEmpty(GetActiveCASet(x.Id));

				// A device that has never synced counts as now and is not outdated. A last sync 31
				// days ago gives 31 > 30, so outdated; exactly 30 days is not.
				item.IsOutdated = now - (item.LastSynchronizedOn ?? now) > TimeSpan.FromDays(NumberOfDaysWithoutSync);

				// Disallowed users are user ACL entries whose Permissions lack the Warehouse flag;
				// only their names are returned.
				item.DisallowedUsers = deviceAclLookup[x.Id]?.Where(a => a.Type == AclType.User && !a.Permissions.HasFlag(AccessRight.Warehouse)).Select(a =>
					a.Name).ToList() ?? new List<string>();

				item.DisallowedUserGroups = deviceAclLookup[x.Id]?.Where(a => a.Type == AclType.Group && !a.Permissions.HasFlag(AccessRight.Warehouse)).Select(a =>
					a.Name).ToList() ?? new List<string>();

				// Each storage device of this device gets its modules, and each module counts the
				// stock locations that reference it.
				item.StorageDevices = storageDevicesLookup[x.Id]?.Select(sd => new StorageDeviceInfoView
				{
					Id = sd.Id,
					Name = sd.Name,
					Manufacturer = sd.Manufacturer,
					Capabilities = (long) sd.Capabilities,
					HasStockLocations = locationStorageDeviceLookup[sd.Id]?.Any() == true,
					StorageModules = storageModulesLookup[sd.Id]?.Select(sm => new StorageModuleInfoView
					{
						Id = sm.Id,
						Name = sm.Name,
						Address = sm.Address,
						HasStockLocations = locationStorageModuleLookup[sm.Id]?.Any() == true,
						LocationsCount = locationStorageModuleLookup[sm.Id]?.Count() ?? 0,
						IsControlled = sm.IsControlled
					})
					.ToList() ?? new List<StorageModuleInfoView>()
				})
					.ToList() ?? new List<StorageDeviceInfoView>();

				return item;
			});

			// The Select above is lazy, so copying and the per-device GetActiveCASet queries run
			// again each time the result is enumerated.
			return devices.AsQueryable();
		}

		/// <summary>
		/// Lighter variant of GetDevicesView for identity data; here IsNewsFeedEnabled always comes
		/// from the device's own setting, whether cloud or not.
		/// </summary>
		public IQueryable<DeviceInfoView> GetIdentityProfiles()
		{
			var deviceAclLookup = _deviceAclRepository.Get().ToLookup(x => x.DeviceId);

			var devices = _repository.Get().Select(x => new
			{
				x.Id,
				x.Name,
				x.IsCloud,
				IsNewsFeedEnabled = x.DeviceSettings.IsNewsFeedShown ?? false,
				x.DeviceSettings.AuthenticationType,
				x.DeviceSettings.Language,
				TeamviewerID = x.DeviceInformation.RemoteControlInformation,
				x.DeviceInformation.LastSynchronizedOn,
				x.DeviceInformation.ApChangesLastSynchronizedOn,
				x.DeviceInformation.SfiChangesLastSynchronizedOn,
				IsLocked = x.DeviceInformation.Status != DeviceStatus.Active && x.DeviceInformation.Status != DeviceStatus.Unknown
			})
				.ToArray()
				.Select(x =>
				{
					var item = ObjectDeepCopier.Default.Copy<DeviceInfoView>(x);

					item.LastSynchronizedOn = new[] { x.LastSynchronizedOn, x.ApChangesLastSynchronizedOn, x.SfiChangesLastSynchronizedOn }
						.Where(d => d.HasValue).DefaultIfEmpty().Max();

					// Allowed users are user entries that do have the Warehouse flag; groups are
					// listed only when they lack it.
					item.AllowedUsers = deviceAclLookup[x.Id]?.Where(a => a.Type == AclType.User && a.Permissions.HasFlag(AccessRight.Warehouse)).Select(a =>
						a.Name).ToList() ?? new List<string>();

					item.DisallowedUsers = deviceAclLookup[x.Id]?.Where(a => a.Type == AclType.User && !a.Permissions.HasFlag(AccessRight.Warehouse)).Select(a =>
						a.Name).ToList() ?? new List<string>();

					item.DisallowedUserGroups = deviceAclLookup[x.Id]?.Where(a => a.Type == AclType.Group && !a.Permissions.HasFlag(AccessRight.Warehouse)).Select(a =>
						a.Name).ToList() ?? new List<string>();

					return item;
				});

			return devices.AsQueryable();
		}

		/// <summary>
		/// Single throws when no device has this id.
		/// </summary>
		public bool IsDeviceForReturnAllPicks(string deviceId)
		{
			return _repository.Get()
				.Where(x => x.Id == deviceId)
				.Select(x => x.DeviceSettings.AllowReturnForOtherDevices)
				.Single();
		}

		/// <summary>
		/// Returns null for a blank id or an unknown device. Otherwise, when
		/// OverrideStockCostAllocationSet is false the stock's set id is returned, and when it is
		/// true the device's own id is returned, even if that id is null.
		/// </summary>
		public string GetActiveCASet(string deviceId)
		{
			if (string.IsNullOrWhiteSpace(deviceId))
			{
				return null;
			}

			var devices = _repository.Get().Where(x => x.Id == deviceId);

			var data = devices.Select(x => new
			{
				x.OverrideStockCostAllocationSet,
				CASetId = x.CostAllocationSetId,
				StockCASetId = x.Stock.CostAllocationSetId
			}).SingleOrDefault();

			if (data == null)
			{
				return null;
			}

			if (!data.OverrideStockCostAllocationSet)
			{
				return data.StockCASetId;
			}

			return data.CASetId;
		}
	}
}
