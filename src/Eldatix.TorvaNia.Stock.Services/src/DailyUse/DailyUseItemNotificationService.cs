/*
 * Builds notification message views for daily-use items, sends HTML comment emails to the
 * recipients configured on item notifications, and composes the item display name used in those
 * emails. GetNotificationMessages loads items, notifications and translations as three projected
 * batches and joins them in memory by item id. GetActionListNotificationMessages takes item ids
 * from an action list and builds each view through CreateView from the item's own notification
 * collection. Both paths emit messages in the same type order and fall back from the current
 * locale's translation to the "Default" one. SendCommentEmail filters notifications with comment
 * email enabled and calls GetItemData once per notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using JetBrains.Annotations;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure.Emails;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    /// <summary>
    /// Relies on the inherited Repository, ItemRepository and SendByEmail members, which come from
    /// the constructor arguments passed to the base class.
    /// </summary>
    [UsedImplicitly]
    public class DailyUseItemNotificationService : ItemNotificationService, IDailyUseItemNotificationService
    {
        /// <summary>
        /// Kept here as well as passed to the base so that SendCommentEmail can read the device
        /// name.
        /// </summary>
        private readonly IDeviceRepository _deviceRepository;
        private readonly IItemTranslationRepository _itemTranslationRepository;
        private readonly IItemActionService _itemActionService;
        private readonly ISettingsViewRepository _settingsViewRepository;

        public DailyUseItemNotificationService(IItemNotificationRepository repository,
            IDeviceRepository deviceRepository, IItemRepository itemRepository,
            IItemTranslationRepository itemTranslationRepository, 
            IItemActionService itemActionService, ISettingsViewRepository settingsViewRepository,
            ObjectCopier copier, IEmailHandler emailHandler)
            : base(repository, itemRepository, deviceRepository, copier, emailHandler)
        {
            _deviceRepository = deviceRepository;
            _itemTranslationRepository = itemTranslationRepository;
            _itemActionService = itemActionService;
            _settingsViewRepository = settingsViewRepository;
        }

        /// <summary>
        /// Overrides the base IsSFIApplication flag with true for every instance of this service.
        /// </summary>
        protected override bool IsSFIApplication => true;

        /// <summary>
        /// Joins the identification value chosen by the settings with the translated description in
        /// parentheses. For example, with the setting ExternalId, an ExternalId of "A-17" and a
        /// description of "Gloves", the result is "A-17 (Gloves)". Units are copied from the item
        /// as they are.
        /// </summary>
        protected override ItemData GetItemData(string itemId)
        {
            var item = ItemRepository.Get(itemId);
            var locale = Thread.CurrentPrincipal.GetLocale();
            // The current locale's translation wins, "Default" is used next, and the result is
            // null when neither exists or Translations is null.
            var itemDescription = item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == locale)?.TranslationEntry.Translation ??
                  item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == "Default")?.TranslationEntry.Translation;

            // Single throws unless the settings view returns exactly one row.
            var settings = _settingsViewRepository.Get().Single();
            var dailyUseItemIdentificationField1 = settings.DailyUseItemIdentificationField1;

            var identificationValue = String.Empty;
            // Enum.TryParse is case-sensitive and also accepts numeric strings, so a number that
            // matches no named member reaches the default branch and yields an empty value.
            if ((Enum.TryParse(dailyUseItemIdentificationField1, out DailyUseItemIdentification fieldToShow)))
            {
                switch (fieldToShow)
                {
                    case DailyUseItemIdentification.ExternalId:
                        identificationValue = item.ExternalId;
                        break;
                    case DailyUseItemIdentification.ItemName:
                        identificationValue = item.Name;
                        break;
                    case DailyUseItemIdentification.ItemDescription:
                        identificationValue = itemDescription;
                        break;
                    case DailyUseItemIdentification.ItemType:
                        identificationValue = item.Type.ToString();
                        break;
                    case DailyUseItemIdentification.PackageQuantity:
                        // A null PackageQuantity leaves identificationValue null, and the
                        // concatenation below treats that as empty.
                        identificationValue = item.PackageQuantity?.ToString();
                        break;
                    case DailyUseItemIdentification.ItemCategory:
                        identificationValue = item.Category?.Name;
                        break;
                    case DailyUseItemIdentification.VendorName:
                        identificationValue = item.VendorItem?.VendorName;
                        break;
                    case DailyUseItemIdentification.ManufacturerName:
                        identificationValue = item.ManufacturerItem?.ManufacturerName;
                        break;
                    default:
                        identificationValue = String.Empty;
                        break;
                }
            }
            else
            {
                // After a failed parse, fieldToShow holds the enum's default value, and the suffix
                // check below still reads it.
                identificationValue = item.GetIdentificationValue(dailyUseItemIdentificationField1);
            }

            // The description is not appended when it is blank or is already the identification
            // value. A null identificationValue with the description "Gloves" gives " (Gloves)",
            // with a leading space.
            var itemDisplayName = identificationValue +
                                   (string.IsNullOrWhiteSpace(itemDescription) || fieldToShow == DailyUseItemIdentification.ItemDescription
                                   ? string.Empty
                                   : " (" + itemDescription + ")");

            return new ItemData { ItemDisplayName = itemDisplayName, Units = item.Units };
        }

        /// <summary>
        /// Duplicate ids in items collapse in the HashSet. Ids with no matching item produce no
        /// view, and the output follows the order in which the item query returns rows, not the
        /// input order.
        /// </summary>
        public IReadOnlyCollection<ItemNotificationMessagesView> GetNotificationMessages(IReadOnlyCollection<string> items, IReadOnlyCollection<NotificationType> types)
        {
            var locale = Thread.CurrentPrincipal.GetLocale();
            var itemIds = new HashSet<string>(items);
            // Only the id, external id and name are projected, which keeps the item query narrow.
            var itemData = ItemRepository.Get().Filter(itemIds, i => itemIds.Contains(i.Id), i => new { i.Id, i.ExternalId, i.Name }, i => itemIds.Contains(i.Id)).ToArray();
            // Grouping by ItemId lets each item find its notification rows. An item with no rows
            // gets an empty group, so its Messages array is empty.
            var notificationsCache = Repository.Get().Filter(itemIds, n => itemIds.Contains(n.ItemId),
                n => new
                {
                    n.ItemId,
                    n.GoodsReceived,
                    n.Pick,
                    n.PickForService,
                    n.Purchase,
                    n.RestockFromService,
                    n.Return,
                    n.Scrap
                }, n => itemIds.Contains(n.ItemId)).ToLookup(x => x.ItemId);
            // Only the translations for the current locale and for "Default" are fetched. The
            // lookup key (item id, culture) lets the view try the locale first and fall back to
            // "Default".
            var translationsCache = _itemTranslationRepository.Get()
                .Where(t => t.TranslationEntry.CultureCode == locale || t.TranslationEntry.CultureCode == "Default")
                .Filter(itemIds, t => itemIds.Contains(t.ItemId),
                    t => new { t.ItemId, t.TranslationEntry.CultureCode, t.TranslationEntry.Translation }, t => itemIds.Contains(t.ItemId)).ToLookup(
                    t => (t.ItemId, t.CultureCode), t => t.Translation);

            // Each notification row adds at most one message per type, in the order GoodsReceived,
            // Pick, PickForService, Purchase, RestockFromService, Return, Scrap. A message is
            // added only when its type is in types and its setting is non-null with IsNotification
            // true.
            return itemData.Select(x =>
            {
                var itemNotifications = notificationsCache[x.Id];
                var view = new ItemNotificationMessagesView()
                {
                    ItemId = x.Id,
                    ItemExternalId = x.ExternalId,
                    ItemName = x.Name,
                    ItemDescription = translationsCache[(x.Id, locale)].FirstOrDefault() ??
                                      translationsCache[(x.Id, "Default")].FirstOrDefault(),
                    Messages = itemNotifications.AsEnumerable().SelectMany(n =>
                        Enumerable.Empty<NotificationMessageView>()
                        .Concat(types.Contains(NotificationType.GoodsReceived) && (n.GoodsReceived?.IsNotification ?? false) ? new[] { new NotificationMessageView() { Message = n.GoodsReceived.NotificationMessage, Type = NotificationType.GoodsReceived } } : new NotificationMessageView[] { })
                        .Concat(types.Contains(NotificationType.Pick) && (n.Pick?.IsNotification ?? false) ? new[] { new NotificationMessageView() { Message = n.Pick.NotificationMessage, Type = NotificationType.Pick } } : new NotificationMessageView[] { })
                        .Concat(types.Contains(NotificationType.PickForService) && (n.PickForService?.IsNotification ?? false) ? new[] { new NotificationMessageView() { Message = n.PickForService.NotificationMessage, Type = NotificationType.PickForService } } : new NotificationMessageView[] { })
                        .Concat(types.Contains(NotificationType.Purchase) && (n.Purchase?.IsNotification ?? false) ? new[] { new NotificationMessageView() { Message = n.Purchase.NotificationMessage, Type = NotificationType.Purchase } } : new NotificationMessageView[] { })
                        .Concat(types.Contains(NotificationType.RestockFromService) && (n.RestockFromService?.IsNotification ?? false) ? new[] { new NotificationMessageView() { Message = n.RestockFromService.NotificationMessage, Type = NotificationType.RestockFromService } } : new NotificationMessageView[] { })
                        .Concat(types.Contains(NotificationType.Return) && (n.Return?.IsNotification ?? false) ? new[] { new NotificationMessageView() { Message = n.Return.NotificationMessage, Type = NotificationType.Return } } : new NotificationMessageView[] { })
                        .Concat(types.Contains(NotificationType.Scrap) && (n.Scrap?.IsNotification ?? false) ? new[] { new NotificationMessageView() { Message = n.Scrap.NotificationMessage, Type = NotificationType.Scrap } } : new NotificationMessageView[] { })).ToArray()
                };
                return view;
            }).ToArray();
        }


        /// <summary>
        /// The item ids come from the list's action views. Distinct stops a single item that
        /// appears in several actions from producing several views.
        /// </summary>
        public IReadOnlyCollection<ItemNotificationMessagesView> GetActionListNotificationMessages(string listId, IReadOnlyCollection<NotificationType> types)
        {
            var itemIds = _itemActionService.GetViews(listId, null).Select(x => x.ItemId).Distinct().ToArray();

            // AsEnumerable moves the rest of the work into memory, so CreateView runs on loaded
            // entities rather than inside the query. Notifications and translations are read
            // through the item's navigation properties.
            var items = ItemRepository.Get().Where(x => itemIds.Contains(x.Id)).AsEnumerable();
            return items.Select(x =>
            {
                var notifications = x.ItemNotification;
                // A null notification collection becomes an empty sequence, so the item still gets
                // a view with no messages.
                return CreateView(x, notifications ?? Enumerable.Empty<ItemNotification>(), types);
            }).ToArray();
        }

        /// <summary>
        /// Sends one email per matching notification row, not one per item, so an item with two
        /// qualifying rows produces two emails. Every inserted value is HTML-encoded before it goes
        /// into the body.
        /// </summary>
        public void SendCommentEmail(string operation, string deviceId, string[] itemIds, string comment)
        {
            // A row qualifies only when its comment-on-pick/return/restock setting has IsEmail set
            // and its recipient text is neither null nor empty. When no row qualifies, nothing is
            // looked up or sent.
            var itemNotifications = Repository.Get().Where(x => itemIds.Contains(x.ItemId) && x.CommentOnPickReturnRestock.IsEmail && x.RecipientsAddress != null && x.RecipientsAddress != "").ToArray();
            if (itemNotifications.Any())
            {
                var userName = Thread.CurrentPrincipal.GetUserName();
                userName = userName?.Substring(userName.IndexOf("\\") + 1);
                var locale = Thread.CurrentPrincipal.GetLocale();
                // The device and the settings are read once and reused for every email in the
                // loop.
                var device = _deviceRepository.Get(deviceId);
                var settings = _settingsViewRepository.Get().Single();
                var senderCompanyName = settings.CompanyName;

                var subject = $"New comment during '{operation}'";
                foreach (var itemNotification in itemNotifications)
                {
                    var message = new StringBuilder();
                    // GetItemData reloads the item and the settings for each notification row, so
                    // the display name matches the one built for the current setting.
                    var itemData = GetItemData(itemNotification.ItemId);
                    message.Append("<p>" + WebUtility.HtmlEncode(comment) + "</p>" + "<div><br/>");
                    message.Append("<div><span>Item:</span> " + WebUtility.HtmlEncode(itemData.ItemDisplayName) + "</div>");
                    message.Append("<div><span>Operation:</span> " + WebUtility.HtmlEncode(operation) + "</div>");
                    message.Append("<div><span>User name:</span> " + WebUtility.HtmlEncode(userName) + "</div>");
                    message.Append("<div><span>Device name:</span> " + WebUtility.HtmlEncode(device.Name) + "</div>" + "</div>");
                    message.Append("<p><br/>");
                    // The sender line appears only when the company name has visible text.
                    if (!string.IsNullOrWhiteSpace(senderCompanyName))
                    {
                        message.Append($"Sent from {WebUtility.HtmlEncode(senderCompanyName)}.<br/>");
                    }

                    // The customer id and short name come from the current principal and are
                    // joined with a slash.
                    message.Append($"Customer information {WebUtility.HtmlEncode(Convert.ToString(Thread.CurrentPrincipal.GetCustomerId()))}/{WebUtility.HtmlEncode(Thread.CurrentPrincipal.GetCustomerShortName())}.");
                    message.Append("</p>");
                    // Recipients are separated by semicolons and empty entries are dropped, so
                    // "first;second;" gives two recipients.
                    SendByEmail(itemNotification.RecipientsAddress.Split(new []{ ';'}, StringSplitOptions.RemoveEmptyEntries), subject, message.ToString());
                }
            }
        }

        /// <summary>
        /// Produces the same shape of view as the batched path but works on one loaded item entity
        /// and its navigation data. It uses the same locale fallback and the same type order for
        /// messages.
        /// </summary>
        private static ItemNotificationMessagesView CreateView(Item item, IEnumerable<ItemNotification> notifications, IReadOnlyCollection<NotificationType> types)
        {
            var locale = Thread.CurrentPrincipal.GetLocale();
            var view = new ItemNotificationMessagesView
            {
                ItemId = item.Id,
                ItemExternalId = item.ExternalId,
                ItemName = item.Name,
                ItemDescription = item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == locale)?.TranslationEntry.Translation ??
                  item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == "Default")?.TranslationEntry.Translation,
                Messages = notifications.AsEnumerable().SelectMany(x =>
                    Enumerable.Empty<NotificationMessageView>()
                    .Concat(types.Contains(NotificationType.GoodsReceived) && (x.GoodsReceived?.IsNotification ?? false) ? new[] { new NotificationMessageView() { Message = x.GoodsReceived.NotificationMessage, Type = NotificationType.GoodsReceived } } : new NotificationMessageView[] { })
                    .Concat(types.Contains(NotificationType.Pick) && (x.Pick?.IsNotification ?? false) ?  new[] { new NotificationMessageView() { Message = x.Pick.NotificationMessage, Type = NotificationType.Pick } } : new NotificationMessageView[] { })
                    .Concat(types.Contains(NotificationType.PickForService) && (x.PickForService?.IsNotification ?? false) ?  new[] { new NotificationMessageView() { Message = x.PickForService.NotificationMessage, Type = NotificationType.PickForService } } : new NotificationMessageView[] { })
                    .Concat(types.Contains(NotificationType.Purchase) && (x.Purchase?.IsNotification ?? false) ?  new[] { new NotificationMessageView() { Message = x.Purchase.NotificationMessage, Type = NotificationType.Purchase } } : new NotificationMessageView[] { })
                    .Concat(types.Contains(NotificationType.RestockFromService) && (x.RestockFromService?.IsNotification ?? false) ?  new[] { new NotificationMessageView() { Message = x.RestockFromService.NotificationMessage, Type = NotificationType.RestockFromService } } : new NotificationMessageView[] { })
                    .Concat(types.Contains(NotificationType.Return) && (x.Return?.IsNotification ?? false) ?  new[] { new NotificationMessageView() { Message = x.Return.NotificationMessage, Type = NotificationType.Return } } : new NotificationMessageView[] { })
                    .Concat(types.Contains(NotificationType.Scrap) && (x.Scrap?.IsNotification ?? false) ?  new[] { new NotificationMessageView() { Message = x.Scrap.NotificationMessage, Type = NotificationType.Scrap } } : new NotificationMessageView[] { })).ToArray()
            };
            return view;
        }
    }
}
