/*
 * Brings one storage device's user access in an external device-access system into line with the
 * access lists stored locally. SynchronizeDeviceAccessAsync loads the device with its ACLs, stock
 * locations and storage modules and reads the device's site. It then gets or creates a shared
 * dispense rule with its restriction allocation code, and ensures an allocation instance for each
 * user returned for the first-name constant. Subclasses decide access through the two abstract
 * checks. Devices whose manufacturer is not "MegaStore" get per-product quantity limits on stock
 * locations; "MegaStore" devices get position-group access on storage modules, which may also
 * switch the user's active flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Eldatix.TorvaNia.Domain.Model.Extensions;
using Eldatix.TorvaNia.Integration.Apex.Client.Contracts;
using Eldatix.TorvaNia.Integration.Apex.Client.Exceptions;
using Eldatix.TorvaNia.Integration.Apex.Client.Models;

using Eldatix.TorvaNia.Stock.Contracts.Integration;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.Integration
{
	/// <summary>
	/// A user gets access only when both HasDeviceAccess and HasStockAccess return true.
	/// </summary>
	public abstract class TrajectoryDeviceAccessService : ITrajectoryDeviceAccessService
	{
		/// <summary>
		/// Users are fetched by this first name. Each user's last name names their allocation
		/// instance, and the last and middle names go to the access checks as user name and group.
		/// </summary>
		private const string TorvaNiaUserFirstName = "TorvaNiaUser";
		private const string TorvaNiaUsersRuleName = "TorvaNia Users";
		private const string DispenseRulePrompt = "Dispense";
		private const string UsersRestrictionsCostAllocationName = "Users restrictions";

		private readonly IStorageDeviceRepository _storageDeviceRepository;

		/// <summary>
		/// Lazy&lt;T&gt; makes the factory create each client at most once per service instance, on
		/// first use through its property.
		/// </summary>
		private readonly Lazy<IDevicesApiClient> _devicesClientLazy;
		private readonly Lazy<IDeviceAccessApiClient> _deviceAccessClientLazy;
		private readonly Lazy<IUsersApiClient> _usersClientLazy;
		private readonly Lazy<IRulesApiClient> _rulesClientLazy;

		private IDevicesApiClient DevicesClient => _devicesClientLazy.Value;

		private IDeviceAccessApiClient DeviceAccessClient => _deviceAccessClientLazy.Value;

		private IUsersApiClient UsersClient => _usersClientLazy.Value;

		private IRulesApiClient RulesClient => _rulesClientLazy.Value;

		public TrajectoryDeviceAccessService(IStorageDeviceRepository storageDeviceRepository, IApexApiClientFactory apexApiClientFactory)
		{
			_storageDeviceRepository = storageDeviceRepository;
			_devicesClientLazy = new Lazy<IDevicesApiClient>(() => apexApiClientFactory.CreateDevicesClient());
			_usersClientLazy = new Lazy<IUsersApiClient>(() => apexApiClientFactory.CreateUsersClient());
			_rulesClientLazy = new Lazy<IRulesApiClient>(() => apexApiClientFactory.CreateRulesClient());
			_deviceAccessClientLazy = new Lazy<IDeviceAccessApiClient>(() => apexApiClientFactory.CreateDeviceAccessClient());
		}

		public async Task SynchronizeDeviceAccessAsync(string storageDeviceId)
		{
			// Single throws when no device, or more than one, has this id. The projection loads
			// the ACLs, locations and modules in the same query.
			var storageDevice = _storageDeviceRepository
				.Get()
				.Where(x => x.Id == storageDeviceId)
				.Select(x => new { StorageDevice = x, DeviceAcl = x.Device.Acl, StockAcl = x.Device.Stock.Acl, x.StockLocations, x.StorageModules })
				.Single();

			// Addresses are split on '@', so "M1@E2" gives Id "M1" and EnclosureId "E2". An
			// address without '@' throws on index 1. Null StorageModules yields an empty array.
			var storageModuleGroups = storageDevice.StorageModules?.Select(storageModule =>
			{
				var storageModuleAddress = storageModule.Address.Split('@');
				return new PositionGroup { Id = storageModuleAddress[0], EnclosureId = storageModuleAddress[1] };
			}).ToArray() ?? new PositionGroup[0];

			var customerId = storageDevice.StorageDevice.CustomerId;
			var deviceInfo = await DevicesClient.GetDeviceInfoAsync(storageDevice.StorageDevice.SerialNumber).ConfigureAwait(false);
			var siteId = deviceInfo.SiteId;

			// The allocation code is resolved once and shared by every user in the loop.
			var torvaNiaUsersAllocationCodeId = (await GetOrCreateTorvaNiaUsersAllocationCodeAsync().ConfigureAwait(false)).AllocationCodeId;
			var torvaNiaUsers = await UsersClient.GetActiveUsersAsync(TorvaNiaUserFirstName).ConfigureAwait(false);

			foreach (var user in torvaNiaUsers)
			{
				var userLastName = user.LastName;
				// The last name serves as both the instance name and its number.
				var allocationInstanceId = await GetOrCreateAllocationInstanceAsync(torvaNiaUsersAllocationCodeId, userLastName, userLastName).ConfigureAwait(false);

				var hasAccess = HasDeviceAccess(storageDevice.DeviceAcl, user.LastName, user.MiddleName)
					&& HasStockAccess(storageDevice.StockAcl, user.LastName, user.MiddleName);

				// This is an exact, case-sensitive comparison. Any other manufacturer, including
				// null, takes the stock-location path.
				if (storageDevice.StorageDevice.Manufacturer != "MegaStore")
				{
					await SetupStockLocationsAccessAsync(storageDevice.StorageDevice, storageDevice.StockLocations, siteId, allocationInstanceId, hasAccess)
						.ConfigureAwait(false);
				}
				else
				{
					await SetupStorageModulesAccessAsync(storageDevice.StorageDevice.SerialNumber, user, hasAccess, allocationInstanceId, storageModuleGroups)
						.ConfigureAwait(false);
				}
			}
		}

		/// <summary>
		/// SingleOrDefault throws if several rules share the name. A missing rule is created
		/// together with its restriction code. For an existing rule, Single expects exactly one
		/// code and throws on zero or many. RuleId is returned but the caller uses only the code.
		/// </summary>
		private async Task<(string AllocationCodeId, string RuleId)> GetOrCreateTorvaNiaUsersAllocationCodeAsync()
		{
			string allocationCodeId;
			var ruleIds = await RulesClient.GetDispenseRuleAsync(TorvaNiaUsersRuleName).ConfigureAwait(false);
			var ruleId = ruleIds.SingleOrDefault();
			if (string.IsNullOrEmpty(ruleId))
			{
				ruleId = await RulesClient.CreateDispenseRuleAsync(TorvaNiaUsersRuleName, description: null, prompt: DispenseRulePrompt, simpleRule: false).ConfigureAwait(false);
				allocationCodeId = await RulesClient.CreateRestrictionAllocationCodeAsync(ruleId, UsersRestrictionsCostAllocationName, description: null).ConfigureAwait(false);
			}
			else
			{
				var allocationCodeIds = await RulesClient.GetRestrictionAllocationCodeAsync(ruleId).ConfigureAwait(false);
				allocationCodeId = allocationCodeIds.Single();
			}
			return (allocationCodeId, ruleId);
		}

		private async Task SetupStockLocationsAccessAsync(StorageDevice storageDevice, ICollection<StockLocation> stockLocations, string siteId, string allocationInstanceId, bool hasAccess)
		{
			var productsDispenseAllocationQuantityLimits = await DeviceAccessClient.GetProductsQuantityLimitsAsync(siteId, allocationInstanceId).ConfigureAwait(false);
			// ToDictionary throws if the service returns two limits with the same ProductId.
			var productsQuantityLimits = productsDispenseAllocationQuantityLimits.ToDictionary(x => x.ProductId);

			foreach (var stockLocation in stockLocations)
			{
				// For customer "C1", device id "D7" and location "L3" (ids without schema), this
				// gives "C1_D7-L3".
				var productId = $"{storageDevice.CustomerId}_{storageDevice.GetIdWithoutSchema()}-{stockLocation.GetIdWithoutSchema()}";
				// A call is made only when the stored state differs: an existing limit is removed
				// when access is lost and one is added when access is gained. Repeated runs
				// therefore make no calls.
				if (!hasAccess && productsQuantityLimits.ContainsKey(productId))
				{
					await DeviceAccessClient.RemoveProductQuantityLimitAsync(productsQuantityLimits[productId].ProductAccessId)
						.ConfigureAwait(false);
				}
				else if (hasAccess && !productsQuantityLimits.ContainsKey(productId))
				{
					// Access is granted by setting a limit of -1 for the product.
					await DeviceAccessClient.SetProductQuantityLimitAsync(siteId, allocationInstanceId, productId, -1).ConfigureAwait(false);
				}
			}
		}

		private async Task SetupStorageModulesAccessAsync(string deviceSerialNumber, User trajectoryUser, bool hasAccess, string allocationInstanceId, IReadOnlyCollection<PositionGroup> devicePositionGroups)
		{
			// This starts as the ACL result and is replaced below by whether any groups remain
			// when an access record exists.
			var hasAnyAccess = hasAccess;
			var accessPositionGroups = await DeviceAccessClient.GetPositionGroupsAccessAsync(deviceSerialNumber, allocationInstanceId).ConfigureAwait(false);

			// SingleOrDefault throws if more than one access record exists for this device and
			// instance.
			var accessPositionGroup = accessPositionGroups.SingleOrDefault();
			if (accessPositionGroup != null)
			{
				var existingPositionGroups = accessPositionGroup.PositionGroups;
				// Granting merges this device's groups into the stored ones and drops duplicates
				// by Id and EnclosureId. Revoking removes them.
				var updatedPositionGroups = hasAccess
					? existingPositionGroups.Concat(devicePositionGroups).Distinct(PositionGroupEqualityComparer.Default).ToArray()
					: existingPositionGroups.Except(devicePositionGroups, PositionGroupEqualityComparer.Default).ToArray();

				// An update is sent only when the new list differs in count from the stored one.
				// Removing the last group sends an empty list, and the user is also deactivated
				// below.
				if (updatedPositionGroups.Length != existingPositionGroups.Count)
				{
					await DeviceAccessClient.UpdatePositionGroupAccessAsync(accessPositionGroup.Id, updatedPositionGroups).ConfigureAwait(false);
				}

				// The user's overall access follows the groups left after the update, not the ACL
				// result alone.
				hasAnyAccess = updatedPositionGroups.Any();
			}
			else if (hasAccess && devicePositionGroups.Any())
			{
				// A record is created only when granting and the device has modules. Without a
				// record there is nothing to revoke.
				await DeviceAccessClient.CreatePositionGroupAccessAsync(deviceSerialNumber, allocationInstanceId, devicePositionGroups).ConfigureAwait(false);
			}

			// The flag is written only when it differs. Without a record and without modules,
			// hasAnyAccess equals hasAccess, so such a user can still be activated.
			if (trajectoryUser.Active != hasAnyAccess)
			{
				await UsersClient.UpdateUserAsync(trajectoryUser.EmployeeId, trajectoryUser.FirstName, trajectoryUser.MiddleName, trajectoryUser.LastName, trajectoryUser.BadgeNumber, hasAnyAccess).ConfigureAwait(false);
			}
		}

		protected abstract bool HasDeviceAccess(ICollection<DeviceAcl> deviceAcls, string userName, string userGroup);

		protected abstract bool HasStockAccess(ICollection<StockAcl> stockAcls, string userName, string userGroup);

		/// <summary>
		/// Looks the instance up by code and name, and SingleOrDefault throws if there are several.
		/// If creation reports that the instance already exists, for example when another run
		/// created it in between, the lookup is repeated and Single must then find exactly one.
		/// </summary>
		public async Task<string> GetOrCreateAllocationInstanceAsync(string allocationCodeId, string name, string number)
		{
			var allocationInstances = await RulesClient.GetAllocationInstancesAsync(allocationCodeId, name).ConfigureAwait(false);
			var allocationInstanceId = allocationInstances.SingleOrDefault();

			if (string.IsNullOrEmpty(allocationInstanceId))
			{
				try
				{
					allocationInstanceId = await RulesClient.CreateAllocationInstanceAsync(allocationCodeId, name, number, description: null).ConfigureAwait(false);
				}
				catch (AllocationInstanceAlreadyExistsException)
				{
					allocationInstances = await RulesClient.GetAllocationInstancesAsync(allocationCodeId, name).ConfigureAwait(false);
					allocationInstanceId = allocationInstances.Single();
				}
			}

			return allocationInstanceId;
		}

		/// <summary>
		/// Two groups are equal when Id and EnclosureId match, and two nulls compare equal. The XOR
		/// hash uses the same two fields, which keeps it consistent with Equals.
		/// </summary>
		private class PositionGroupEqualityComparer : IEqualityComparer<PositionGroup>
		{
			public static IEqualityComparer<PositionGroup> Default = new PositionGroupEqualityComparer();

			public bool Equals(PositionGroup x, PositionGroup y)
			{
				return x?.Id == y?.Id && x?.EnclosureId == y?.EnclosureId;
			}

			public int GetHashCode(PositionGroup obj)
			{
				return (obj?.Id?.GetHashCode() ?? 0) ^ (obj?.EnclosureId?.GetHashCode() ?? 0);
			}
		}
	}
}
