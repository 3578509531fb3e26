/*
 * Manages inventory records that link a device's item-location assignments to a user's count
 * session, and emails a finished count. Create replaces the user's earlier records on the device
 * by calling Delete first. It then adds one record per assignment key, with the assignment's
 * current quantity as the expected quantity. SendSummary builds an email from a client inventory
 * view when the settings allow it, and logs or reports the outcome.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure.Emails;
using Eldatix.TorvaNia.Notifications.Client.DailyUse;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.Helpers;
using System.Threading;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public class InventoryService : StockEntityService<Inventory>, IInventoryService
    {
        private readonly IDeviceRepository _deviceRepository;
        private readonly IDailyUseItemLocationAssignmentService _dailyUseItemLocationAssignmentService;
        private readonly IEmailHandler _emailHandler;
        private readonly ISettingsViewRepository _settings;

        public InventoryService(IInventoryRepository inventoryRepository,
            IDeviceRepository deviceRepository,
            IDailyUseItemLocationAssignmentService dailyUseItemLocationAssignmentService,
            IEmailHandler emailHandler,
            ISettingsViewRepository settings,
            ObjectCopier copier)
            : base(inventoryRepository, copier)
        {
            _deviceRepository = deviceRepository;
            _dailyUseItemLocationAssignmentService = dailyUseItemLocationAssignmentService;
            _emailHandler = emailHandler;
            _settings = settings;
        }

        /// <summary>
        /// Single throws unless exactly one settings record exists. Nothing is sent unless
        /// automatic sending is enabled and at least one receiver is configured; a null receiver
        /// list counts as none.
        /// </summary>
        public void SendSummary(string deviceId, Contracts.Views.ClientInventory inventory)
        {
            var settings = _settings.Get().Single();

            if (settings.IsInventorySendAutomaticallyWhenFinished && settings.InventoryReceivers?.Any() == true)
            {
                var builder = new InventoryEmailBuilder(new InventoryEmailBuilderParams()
                {
                    DeviceId = deviceId,
                    CustomerName = settings.CompanyName,
                    IsMandatoryReasonCodeForDiscrepancy = settings.IsMandatoryReasonCodeForDiscrepancy,
                    TimeFormat = settings.DateTimeFormat,
                    TimeZone = settings.TimeZoneInfo,
                    AdjustDaylight = settings.TimeZoneDaylightAdjust,
                    DeviceRepository = _deviceRepository
                });

                // CreateForSFI is called before any inventory item is added to the builder.
                builder.CreateForSFI();

                foreach (var inventoryItem in inventory.InventoryItems)
                {
                    builder.AddInventory(inventoryItem);
                }

                Email mail = builder.Compose(settings.InventoryReceivers);

                // On success, the item count and the comma-joined receivers are logged. On
                // failure, the failure is reported to notifications under the current thread
                // principal's user name.
                if (_emailHandler.HandleEmail(mail))
                {
                    StockEventSource.DailyUseInstanceLog.InventorySummarySendToEmail(inventory.InventoryItems.Count(), string.Join(",", settings.InventoryReceivers));
                }
                else
                {
                    string name = Thread.CurrentPrincipal.GetUserName();
                    DailyUseNotificationClient.Instance.NotifyEmailSendFailed(name, null, "CannotSendInventorySummary");
                }
            }
        }

        /// <summary>
        /// Keys are item-location assignment ids on the device. Example: keys a and b with current
        /// quantities 7 and 0 give two records expected at 7 and 0, each with a new GUID and the
        /// given type and transaction.
        /// </summary>
        public IEnumerable<Inventory> Create(IEnumerable<string> keys, string deviceId, string userName, InventoryType type = InventoryType.Common, string transactionId = null)
        {
            Delete(deviceId, userName, type, transactionId);

            var inventories = new List<Inventory>();
            Device device = _deviceRepository.Get(deviceId);
            Dictionary<string, int> quantities = _dailyUseItemLocationAssignmentService.GetEntitiesViews(deviceId).ToDictionary(x => x.Id, x => x.Quantity);
            foreach (string key in keys)
            {
                // This throws KeyNotFoundException for a key that is not one of the device's
                // assignments. By then, Delete has already removed the old records and the earlier
                // keys have been added.
                int expectedQuantity = quantities[key];
                var inventoryItem = new Inventory
                {
                    UserName = userName,
                    Id = System.Guid.NewGuid().ToString(),
                    ItemLocationAssignmentId = key,
                    ExpectedQuantity = expectedQuantity,
                    Type = type,
                    TransactionId = transactionId,
                    Device = device
                };
                Repository.Add(inventoryItem);
                inventories.Add(inventoryItem);
            }
            return inventories;
        }

        /// <summary>
        /// Removes the user's records on the device. When transactionId is given, records of that
        /// same transaction are kept. A type whose numeric value is 0 matches every type. Returns
        /// false if any delete failed.
        /// </summary>
        public bool Delete(string deviceId, string userName, InventoryType type = InventoryType.Common, string transactionId = null)
        {
            bool result = true;

            // ToArray collects the matches first, so deleting does not change the source while the
            // query is still being enumerated.
            foreach (Inventory inventoryItem in Repository.Get().Where(item => item.Device.Id == deviceId
                                                                         && item.UserName == userName
                                                                         && (transactionId == null || item.TransactionId != transactionId)
                                                                         && ((int)type == 0 || (int)item.Type == (int)type)).ToArray())
            {
                // Repository.Delete is evaluated before result, so every record is attempted even
                // after an earlier failure.
                result = Repository.Delete(inventoryItem) && result;
            }

            return result;
        }
    }
}
