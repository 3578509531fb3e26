/*
 * Builds and clears per-user stock inventory records and emails a finished inventory summary.
 * Create first clears the user's existing inventory rows through Delete, then adds one Inventory
 * per requested item location assignment, using either the stored quantity or a count of
 * serialized instances as the expected quantity. SendSummary reads stock and general settings,
 * feeds the client inventory lines into an InventoryEmailBuilder and hands the composed email to
 * the email handler, logging on success and raising a notification on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure.Emails;
using Eldatix.TorvaNia.Notifications.Client.Administration;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.Helpers;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
	public class InventoryService : StockEntityService<Inventory>, IInventoryService
	{
		#region Fields

		/// <summary>
		/// Source of the assignment rows whose ids Create receives as keys.
		/// </summary>
		private readonly IItemLocationAssignmentRepository _itemLocationAssignmentRepository;
		private readonly IDeviceRepository _deviceRepository;
		private readonly IEmailHandler _emailHandler;
		private readonly IStockSettingService _settings;
		private readonly IGeneralSettingsService _generalSettingsService;
	    /// <summary>
	    /// Used only to count serialized instances, which become the expected quantity for
	    /// serialized items.
	    /// </summary>
	    private readonly ISerializedItemInstanceRepository _serializedItemInstanceRepository;
        #endregion

        #region Constructor

        public InventoryService(IDeviceRepository deviceRepository,
                                IInventoryRepository inventoryRepository,
                                IItemLocationAssignmentRepository itemLocationAssignmentRepository,
                                ISerializedItemInstanceRepository serializedItemInstanceRepository,
                                IEmailHandler emailHandler,
                                IStockSettingService settings,
                                IGeneralSettingsService generalSettingsService,
                                ObjectCopier copier)
			: base(inventoryRepository, copier)
		{
			_itemLocationAssignmentRepository = itemLocationAssignmentRepository;
            _serializedItemInstanceRepository = serializedItemInstanceRepository;
			_deviceRepository = deviceRepository;
			_emailHandler = emailHandler;
			_generalSettingsService = generalSettingsService;
			_settings = settings;
		}

		#endregion

		/// <summary>
		/// Returns the new inventories in the order of keys; each gets a fresh GUID id, and a key
		/// that appears twice yields two inventories.
		/// </summary>
		public IEnumerable<Inventory> Create(IEnumerable<string> keys, string deviceId, string userName, InventoryType type = InventoryType.Full, string transactionId = null)
		{
			// Clears whatever this user already has, so after a call the user holds only the
			// inventories created here.
			Delete(deviceId, userName);

			var inventories = new List<Inventory>();

			var itemLocationAssignments = _itemLocationAssignmentRepository.Get();
			var keysArray = keys.ToArray();

			// For fewer than 1000 keys the assignments are filtered by id in the query; at 1000 or
			// more every assignment is loaded and the lookup below picks the wanted ones.
			if (keysArray.Length < 1000)
			{
				itemLocationAssignments = itemLocationAssignments.Where(x => keysArray.Contains(x.Id));
			}

			// Maps assignment id to just the fields needed, including the storage device's
			// internal id; a key with no matching assignment makes the indexer below throw.
			var results = itemLocationAssignments.Select(x => new { x.Id, x.ItemId, x.LocationId, x.Item.IsSerialized, x.Quantity, x.Location.StorageDevice.DeviceInternalId })
						.ToDictionary(x => x.Id, x => x);

			foreach (var key in keys)
			{
				var itemLocationAssignment = results[key];

				// Serialized items are counted at that item and location, e.g. three instances
				// give an expected quantity of 3, whatever the assignment's Quantity says.
				var quantity = itemLocationAssignment.IsSerialized
					? _serializedItemInstanceRepository.Get().Count(x => x.ItemId == itemLocationAssignment.ItemId && x.StockLocationId == itemLocationAssignment.LocationId)
					: itemLocationAssignment.Quantity;

				var newInventory = new Inventory
				{
					Id = Guid.NewGuid().ToString(),
					ItemLocationAssignmentId = itemLocationAssignment.Id,
					ExpectedQuantity = quantity,
					UserName = userName,
					InternalDeviceId = itemLocationAssignment.DeviceInternalId
				};
				Repository.Add(newInventory);

				inventories.Add(newInventory);
			}

			return inventories;
		}

		/// <summary>
		/// Matches on user name alone and returns true only if every delete succeeded; with no
		/// matching rows it returns true.
		/// </summary>
		public bool Delete(string deviceId, string userName, InventoryType type = InventoryType.Full, string transactionId = null)
		{
			var allDeleted = true;

			// Materialized with ToArray before the loop so deletions don't run while the query is
			// still being enumerated.
			var invsToDelete = Repository.Get()
										 .Where(item => item.UserName == userName)
										 .ToArray();

			foreach (var inv in invsToDelete)
			{
				var deleted = Repository.Delete(inv);

				allDeleted &= deleted;
			}

			return allDeleted;
		}

		public void SendSummary(string deviceId, ClientInventory inventory)
		{
			// An empty or null deviceId falls back to the device id carried by the client
			// inventory.
			var internalDeviceId = string.IsNullOrEmpty(deviceId) ? inventory.DeviceId : deviceId;
			var inventorySettings = _settings.GetStockDailyUseSettingGroup().InventorySettings;
			var sendAutomaticallyWhenFinished = inventorySettings.SendAutomaticallyWhenFinished.GetValueOrDefault(false);
			var receivers = inventorySettings.Receivers;
			// Nothing is built or sent unless automatic sending is turned on and at least one
			// receiver exists; an unset flag counts as off.
			if (!sendAutomaticallyWhenFinished ||
				receivers == null || !receivers.Any())
			{
				return;
			}

			var generalSettings = _generalSettingsService.GetGeneralSettingGroup().GeneralSettings;

			var builder = new InventoryEmailBuilder(new InventoryEmailBuilderParams
			{
				DeviceId = internalDeviceId,
				CustomerName = generalSettings.CompanyName,
				IsMandatoryReasonCodeForDiscrepancy = inventorySettings.MandatoryReasonCodeForDiscrepancy.GetValueOrDefault(true),
				TimeFormat = generalSettings.DateTimeFormat,
				TimeZone = generalSettings.TimeZoneInfo,
				AdjustDaylight = generalSettings.TimeZoneDaylightAdjust,
				DeviceRepository = _deviceRepository
			});

			// Called before any inventory line is added.
			builder.CreateForAP();
			foreach (var inventoryItem in inventory.InventoryItems)
			{
				builder.AddInventory(inventoryItem);
			}

			var email = builder.Compose(inventorySettings.Receivers);
			var sent = _emailHandler.HandleEmail(email);

			if (sent)
			{
				StockEventSource.AdministrationLog.InventorySummarySendToEmail(inventory.InventoryItems.Count(), string.Join(",", inventorySettings.Receivers));
			}
			else
			{
				// On a failed send, the user name is taken from the current thread principal for
				// the failure notification.
				var user = System.Threading.Thread.CurrentPrincipal.GetUserName();
				StockNotificationClient.Instance.NotifyEmailSendFailed(user, null, "CannotSendInventorySummary");
			}
		}
	}
}
