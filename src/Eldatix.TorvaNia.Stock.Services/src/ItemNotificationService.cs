/*
 * Sends per-item HTML email notifications for stock events and stores each item's notification
 * settings. Each ItemNotification holds a semicolon-separated recipient list and one setting per
 * event type. The send methods load that record through the repository, check the matching IsEmail
 * flag, build a body, and pass it to SendByEmail, which sends one Email per address through the
 * email handler. Subclasses supply item display data, choose the SFI or AP variant and may supply
 * device assignments. Customer id and short name come from Thread.CurrentPrincipal, so calls must
 * run under the current customer's principal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Extensions;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure.Emails;
using Eldatix.TorvaNia.Notifications.Client.Administration;
using Eldatix.TorvaNia.Notifications.Client.DailyUse;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Services.Helpers;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Stock.Services
{
    public abstract class ItemNotificationService : StockEntityService<ItemNotification>, IItemNotificationService
    {
        private readonly IItemNotificationRepository _repository;
        protected readonly IItemRepository ItemRepository;
        private readonly IDeviceRepository _deviceRepository;
        private readonly IEmailHandler _emailHandler;        
       
        /// <summary>
        /// Supplies ItemDisplayName and Units for the subject and body; every send path
        /// dereferences the result without a null check, so an override must not return null.
        /// </summary>
        protected abstract ItemData GetItemData(string itemId);


        /// <summary>
        /// In SendInventoryEmail this chooses the builder variant, the success log and the client
        /// that receives failure notices.
        /// </summary>
        protected abstract bool IsSFIApplication { get; }

        public ItemNotificationService(
            IItemNotificationRepository repository ,
            IItemRepository itemRepository,
            IDeviceRepository deviceRepository,
            ObjectCopier copier,
            IEmailHandler emailHandler
            )
             : base(repository, copier, null)
        {
            _repository = repository;
            ItemRepository = itemRepository;
            _deviceRepository = deviceRepository;
            _emailHandler = emailHandler;                        
        }

        /// <summary>
        /// Returning null makes SendEmailCriticalQuantity send only its headline paragraph and log
        /// NoDeviceAssignment; overrides supply the order point and max/min quantities.
        /// </summary>
        protected virtual ItemDeviceAssignment GetItemDeviceAssignment(string itemId, string deviceId)
        {
            return null;
        }

        /// <summary>
        /// Loads every record with purchase emails enabled once, keyed by ItemId, then calls the
        /// private overload directly rather than the public one, so records are not looked up again
        /// per notification. Two notifications for the same item send two sets of emails.
        /// </summary>
        public void SendPurchaseNotifications(IReadOnlyCollection<(string itemId, string deviceId, decimal quantity, string measurementUnit, string userName)> notifications, string customerName)
        {
            // ToDictionary throws ArgumentException if two records share an ItemId.
            var dict = _repository.Get().Where(x => x.Purchase.IsEmail).ToDictionary(x => x.ItemId);
            foreach (var n in notifications)
            {
                if (dict.ContainsKey(n.itemId) && !string.IsNullOrEmpty(dict[n.itemId].RecipientsAddress))
                {
                    SendEmailItemNotification(dict[n.itemId], n.deviceId, n.quantity, n.measurementUnit,
                        "Purchase", n.userName, customerName);
                }
            }
        }

        /// <summary>
        /// notificationType must match one of the case-sensitive labels below exactly; any other
        /// value returns without sending. The same string becomes the start of the subject, e.g.
        /// "Scrap performed for 'Bolt'".
        /// </summary>
        public void SendEmailItemNotification(string itemId, string deviceId, decimal? quantity, string unitOfMeasure, string notificationType, string username, string customerName)
        {
            var item = _repository.GetByItemId(itemId);
            // A missing record and an empty recipient list both end the call silently.
            if (string.IsNullOrEmpty(item?.RecipientsAddress))
            {
                return;
            }

            switch (notificationType)
            {
                case "Pick":
                    if (!item.Pick.IsEmail)
                        return;
                    break;
                case "Return":
                    if (!item.Return.IsEmail)
                        return;
                    break;
                case "Purchase":
                    if (!item.Purchase.IsEmail)
                        return;
                    break;
                case "Goods Received":
                    if (!item.GoodsReceived.IsEmail)
                        return;
                    break;
                case "Scrap":
                    if (!item.Scrap.IsEmail)
                        return;
                    break;
                case "Pick For Service":
                    if (!item.PickForService.IsEmail)
                        return;
                    break;
                case "Restock From Service":
                    if (!item.RestockFromService.IsEmail)
                        return;
                    break;
                default:
                    return;
            }

            SendEmailItemNotification(item, deviceId, quantity, unitOfMeasure, notificationType, username, customerName);
        }

        /// <summary>
        /// Builds the body: the subject line, then one paragraph with item, user, optional device,
        /// quantity, unit and customer lines.
        /// </summary>
        private void SendEmailItemNotification(ItemNotification item, string deviceId, decimal? quantity, string unitOfMeasure, string notificationType, string username, string customerName)
        {
            var itemDetails = GetItemData(item.ItemId);

            username = username?.Substring(username.IndexOf(@"\") + 1);

            // An unknown deviceId gives a null name, and the Device name line is then left out.
            string deviceName = _deviceRepository.Get(deviceId)?.Name;
            var subject = notificationType + " performed for '" + itemDetails.ItemDisplayName + @"'";
            // Falls back to the item's dispense unit; if Units is also null the line shows an
            // empty unit.
            var unit = unitOfMeasure ?? itemDetails.Units?.DispenseUnit.ToString();

            StringBuilder sb = new StringBuilder(subject);
            sb.Append("<p>");
            sb.Append($"<br />Item: {itemDetails.ItemDisplayName}<br />");
            sb.Append($"User name: {username}<br />");
            if (!string.IsNullOrWhiteSpace(deviceName))
            {
                sb.Append($"Device name: {deviceName}<br />");
            }
            // "0.##" drops trailing zeros and rounds to two places: 12.500 shows as "12.5", 3 as
            // "3" and 2.3456 as "2.35"; a null quantity prints nothing.
            sb.Append($"Quantity: {quantity:0.##}<br />");
            sb.Append($"Unit of measure: {unit}<br /><br />");
            if (!string.IsNullOrWhiteSpace(customerName))
            {
                sb.Append($"Sent from {customerName}.<br />");
            }
            sb.Append($"Customer information {Thread.CurrentPrincipal.GetCustomerId()}/{Thread.CurrentPrincipal.GetCustomerShortName()}.");
            sb.Append("</p>");

            // "a@x;;b@x;" yields two addresses because empty entries are removed; surrounding
            // spaces are not trimmed.
            SendByEmail(item.RecipientsAddress.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries), subject, sb.ToString());
        }

        /// <summary>
        /// Wraps the body in a full HTML document titled with the subject and sends a separate
        /// Email to each address. The handler's return value is not checked here, so true only
        /// means at least one address was given.
        /// </summary>
        protected bool SendByEmail(string[] toAddresses, string subject, string body)
        {
            if (toAddresses != null && toAddresses.Length > 0)
            {
                foreach (var toAddress in toAddresses)
                {

                    var email = new Email();
                    email.To.Add(toAddress);
                    email.Subject = subject;
                    email.Body =
                        "<!DOCTYPE html><html lang=\"en\" xmlns=\"http://www.w3.org/1999/xhtml\"><head><meta charset=\"utf-8\" />" +
                        "<title>" + subject + "</title></head>" +
                        "<body>" + body + "</body></html>";
                    _emailHandler.HandleEmail(email);
                }
                return true;
            }

            // A null or empty address array is logged with the subject and body, and false is
            // returned.
            StockEventSource.AdministrationLog.NoTargetEmailSpecifiedToSendEmail(Thread.CurrentPrincipal.GetCustomerId(), subject + @": " + body);
            return false;
        }


        public ItemNotification GetItemNotificationByItemId(string itemId)
        {
            return _repository.GetByItemId(itemId);
        }

        /// <summary>
        /// Sends one email per counted item that has a discrepancy reason and inventory emails
        /// enabled. One builder is reused for all items, with CreateForSFI or CreateForAP called
        /// again before each AddInventory and Compose. A null mandatoryReasonCodeForDiscrepancy is
        /// treated as true.
        /// </summary>
        public void SendInventoryEmail(string deviceId, ClientInventory inventory, string customerName, string dateTimeFormat, string timeZone, bool? adjustDaylight, bool? mandatoryReasonCodeForDiscrepancy)
        {

            var emailBuilder = new InventoryEmailBuilder(
                new InventoryEmailBuilderParams()
                {
                    DeviceId = deviceId,
                    CustomerName = customerName,
                    IsMandatoryReasonCodeForDiscrepancy = mandatoryReasonCodeForDiscrepancy ?? true,
                    TimeFormat = dateTimeFormat,
                    TimeZone = timeZone,
                    AdjustDaylight = adjustDaylight,

                    DeviceRepository = _deviceRepository
                }
                );

            // Maps ItemId to the raw recipient string for records with inventory emails on and a
            // non-empty address; duplicate ItemIds make ToDictionary throw.
            var dictItemEmailAddress = _repository.Get()
                    .Where(x => x.Inventory.IsEmail)
                    .Where(x => (x.RecipientsAddress != null && x.RecipientsAddress != string.Empty))
                    .ToDictionary(x => x.ItemId, x => x.RecipientsAddress);

            // Only lines with a non-blank Reason are considered; lines without one produce no
            // email.
            foreach (var item in inventory.InventoryItems.Where(x => !string.IsNullOrWhiteSpace(x.Reason)))
            {
                if (!string.IsNullOrWhiteSpace(item.Reason) && dictItemEmailAddress.ContainsKey(item.ItemId))
                {
                    var recipientsAddress = dictItemEmailAddress[item.ItemId];

                    if (IsSFIApplication)
                    {
                        emailBuilder.CreateForSFI();
                    }
                    else
                    {
                        emailBuilder.CreateForAP();
                    }

                    emailBuilder.AddInventory(item);
                    // This split keeps empty entries, so "a@x;" gives the array ["a@x", ""].
                    var email = emailBuilder.Compose(recipientsAddress.Split(new[] { ';' }));

                    // Here the handler's result is used: success is written to the instance or
                    // administration log, and failure sends an EmailSendFailed notice with the
                    // current user name and the item's external id.
                    if (_emailHandler.HandleEmail(email))
                    {
                        if (IsSFIApplication)
                        {
                            StockEventSource.DailyUseInstanceLog.ItemInventorySendToEmail(item.ItemExternalId, recipientsAddress);
                        }                        
                        else
                        {
                            StockEventSource.AdministrationLog.ItemInventorySendToEmail(item.ItemExternalId, recipientsAddress);
                        }
                    }
                    else
                    {
                        if (IsSFIApplication)
                        {
                            DailyUseNotificationClient.Instance.NotifyEmailSendFailed(Thread.CurrentPrincipal.GetUserName(), item.ItemExternalId, "CannotSendInventoryEmailForItem");
                        }
                        else
                        {
                            StockNotificationClient.Instance.NotifyEmailSendFailed(Thread.CurrentPrincipal.GetUserName(), item.ItemExternalId, "CannotSendInventoryEmailForItem");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false after logging ItemAtCriticalLevelNoNotificationSet when there is no
        /// record, when CriticalQuantity is null or disabled (the "!= true" test treats null as
        /// off), or when there are no recipients. Otherwise it returns SendByEmail's result.
        /// </summary>
        public bool SendEmailCriticalQuantity(string itemId, string deviceId, string deviceName, int quantity, int? criticalQuantity, string customerName)
        {
            var customerId = Thread.CurrentPrincipal.GetCustomerId();
            var customerShortName = Thread.CurrentPrincipal.GetCustomerShortName();
            var item = _repository.GetByItemId(itemId);
            if (item == null || item.CriticalQuantity?.IsEmail != true || string.IsNullOrEmpty(item.RecipientsAddress))
            {
                StockEventSource.AdministrationLog.ItemAtCriticalLevelNoNotificationSet(customerId, itemId);
                return false;
            }

           var itemData = GetItemData(itemId);
            var subject = $"Item '{itemData.ItemDisplayName}' reached critical Quantity";

            // With no assignment the email still goes out, but only with the headline paragraph;
            // the detail lines need OrderPoint and MaxQuantity from the assignment.
            var itemDeviceAssignment = GetItemDeviceAssignment(itemId, deviceId);
            StringBuilder sb = new StringBuilder($"<p>Item '{itemData.ItemDisplayName}' reached critical quantity</p>");
            if (itemDeviceAssignment != null)
            {
                sb.Append("<p><br/>");
                sb.Append($"Item: {itemData.ItemDisplayName}<br/>");
                sb.Append($"Device name: {deviceName}<br/>");
                sb.Append($"Current quantity in device: {quantity}<br/>");               
                sb.Append($"Order point: {itemDeviceAssignment.OrderPoint}<br/>");
                sb.Append($"Critical quantity: {criticalQuantity}<br/>");
                sb.Append($"Max quantity: {itemDeviceAssignment.MaxQuantity}<br/>");
                // The Min quantity line appears only when the assignment has a value.
                if (itemDeviceAssignment.MinQuantity != null)
                {
                    sb.Append($"Min quantity: {itemDeviceAssignment.MinQuantity}<br/>");
                }
                sb.Append($"Unit of measure: {itemData.Units?.DispenseUnit}<br/>");
                sb.Append("<br/>");

                if (!string.IsNullOrWhiteSpace(customerName))
                {
                    sb.Append($"Sent from {customerName}.<br/>");
                }
                sb.Append($"Customer information {customerId}/{customerShortName}.");
                sb.Append("</p>");
            }
            else
            {
                StockEventSource.AdministrationLog.NoDeviceAssignment(customerId, itemId, deviceId);
            }

            return SendByEmail(item.RecipientsAddress.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries), subject, sb.ToString());
        }

        /// <summary>
        /// Mirrors SendEmailCriticalQuantity's guard for the LoanTime setting and returns false
        /// with a log entry when it is off, null or without recipients.
        /// </summary>
        public bool SendEmailLoanTimeExceeded(SerializedItemInstance loanTimeItem, string customerName, string dateTimeFormat, string timeZone, bool? adjustDaylight)
        {
            var item = _repository.GetByItemId(loanTimeItem.ItemId);
            if (item == null  || item.LoanTime?.IsEmail != true || string.IsNullOrEmpty(item.RecipientsAddress))
            {
                StockEventSource.AdministrationLog.LoanTimeExceededNoNotificationSet(Thread.CurrentPrincipal.GetCustomerId(), loanTimeItem.ItemId);
                return false;
            }

            var customerId = Thread.CurrentPrincipal.GetCustomerId();
            var customerShortName = Thread.CurrentPrincipal.GetCustomerShortName();
            // The User line shows the calling principal's name, not anything stored on
            // loanTimeItem, with the domain prefix removed as in the purchase path.
            var username = Thread.CurrentPrincipal.GetUserName();
            username = username?.Substring(username.IndexOf(@"\") + 1);

            // A blank format falls back to "dd-MM-yyyy", e.g. 05-03-2024 for the fifth of March.
            dateTimeFormat = string.IsNullOrWhiteSpace(dateTimeFormat) ? "dd-MM-yyyy" : dateTimeFormat;

            var itemData = GetItemData(loanTimeItem.ItemId);
            // The due date goes through GetCurrentDateTime with timeZone and adjustDaylight; if
            // that yields null, the Due date line is left blank.
            var dueDate = loanTimeItem.DueDate.GetCurrentDateTime(timeZone, adjustDaylight)?.ToString(dateTimeFormat) ?? string.Empty;
            var subject = $"Loan Time Exceeded for '{itemData.ItemDisplayName}'";

            StringBuilder sb = new StringBuilder($"<p>Loan Time Exceeded for '{itemData.ItemDisplayName}'</p>");
            sb.Append("<p><br/>");
            sb.Append($"Item: {itemData.ItemDisplayName}<br/>");
            sb.Append($"Serial number: {loanTimeItem.SerialNumber}<br/>");
            sb.Append($"User: {username}<br/>");
            sb.Append($"Due date: {dueDate}<br/>");
            sb.Append("<br/>");

            if (!string.IsNullOrWhiteSpace(customerName))
            {
                sb.Append($"Sent from {customerName}.<br/>");
            }
            sb.Append($"Customer information {customerId}/{customerShortName}.");
            sb.Append("</p>");

            return SendByEmail(item.RecipientsAddress.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries), subject, sb.ToString());
        }

        /// <summary>
        /// Gives a new GUID Id when none is set and replaces each null setting with a new
        /// ItemNotificationSetting before storing. The send paths read flags such as
        /// item.Pick.IsEmail without a null check, so stored records are expected to have every
        /// setting present.
        /// </summary>
        public override void Add(ItemNotification item)
        {
            if (string.IsNullOrEmpty(item.Id))
            {
                item.Id = Guid.NewGuid().ToString();
            }

            item.CommentOnPickReturnRestock = item.CommentOnPickReturnRestock ?? new ItemNotificationSetting();
            item.Pick = item.Pick ?? new ItemNotificationSetting();
            item.Return = item.Return ?? new ItemNotificationSetting();
            item.Purchase = item.Purchase ?? new ItemNotificationSetting();
            item.GoodsReceived = item.GoodsReceived ?? new ItemNotificationSetting();
            item.Scrap = item.Scrap ?? new ItemNotificationSetting();
            item.PickForService = item.PickForService ?? new ItemNotificationSetting();
            item.RestockFromService = item.RestockFromService ?? new ItemNotificationSetting();
            item.LoanTime = item.LoanTime ?? new ItemNotificationSetting();
            item.CriticalQuantity = item.CriticalQuantity ?? new ItemNotificationSetting();
            item.Inventory = item.Inventory ?? new ItemNotificationSetting();

            base.Add(item);
        }

        /// <summary>
        /// Creates or replaces the notification record for one item and returns true for a null
        /// argument, since there is nothing to save. A new record always gets a fresh GUID,
        /// overriding any Id the caller set. An existing record keeps its Id, takes the incoming
        /// values through the copier, and the result of Update is returned; the add path always
        /// returns true.
        /// </summary>
        public bool AddOrUpdateSingleItemNotification(ItemNotification itemNotification, string itemId)
        {
            if (itemNotification == null)
                return true;

            itemNotification.ItemId = itemId;
            var existingItemNotification = _repository.GetByItemId(itemId);
            if (existingItemNotification == null)
            {
                itemNotification.Id = Guid.NewGuid().ToString();
                Add(itemNotification);
            }
            else
            {
                // The incoming Id is aligned with the stored one first, so the copy cannot change
                // the stored record's Id.
                itemNotification.Id = existingItemNotification.Id;
                Copier.CopyProperties(itemNotification, existingItemNotification);
                return Update(existingItemNotification, existingItemNotification.Id);
            }

            return true;
        }

        /// <summary>
        /// Carries the two item details the emails need, as returned by GetItemData.
        /// </summary>
        protected class ItemData
        {
            public string ItemDisplayName { get; set; }
            public QuantityUnits Units { get; set; }
        }
    }
}
