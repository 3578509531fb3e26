/*
 * Sends item-import notifications for a user. Each public method packs the user name with an
 * import result, a remaining count or a failure message into one of the shared parameter types. It
 * then hands that object to the inherited PostNotification along with the method's own name. The
 * base constructor receives the fixed name "ItemsImportNotifications", and one process-wide
 * instance is exposed through Instance. The methods keep no state of their own, so they may be
 * called in any order.
 */
using System;

using Eldatix.TorvaNia.Notifications.Client.Contracts;
using Eldatix.TorvaNia.Notifications.Parameters;

namespace Eldatix.TorvaNia.Notifications.Client.Administration
{
    public class ItemsImportNotificationClient : AdministrationNotificationClientBase, IItemsImportNotificationClient
    {
        /// <summary>
        /// Static initializers run in text order, so this Lazy already exists when Instance below
        /// reads its Value, and that read builds the client during type initialization rather than
        /// on first use.
        /// </summary>
        private static readonly Lazy<IItemsImportNotificationClient> _instance =
            new Lazy<IItemsImportNotificationClient>(() => new ItemsImportNotificationClient());

        /// <summary>
        /// The new modifier hides an inherited Instance, so code that reaches Instance through the
        /// base type gets the base member, not this client.
        /// </summary>
        public static new IItemsImportNotificationClient Instance = _instance.Value;

        public ItemsImportNotificationClient()
            : base("ItemsImportNotifications")
        {
        }

        /// <summary>
        /// The name sent comes from nameof, so renaming this or any sibling method changes the
        /// string PostNotification receives.
        /// </summary>
        public void NotifyCatalogItemImportCompleted(string userName, object itemImportResult)
        {
            this.PostNotification<UserObjectParameter>(new UserObjectParameter
            {
                UserName = userName,
                Data = itemImportResult
            }, nameof(NotifyCatalogItemImportCompleted));
        }

        /// <summary>
        /// Same user and data pair as the completion event, plus reasonMessage carried as Message.
        /// </summary>
        public void NotifyCatalogItemImportFailed(string userName, object itemImportResult, string reasonMessage)
        {
            this.PostNotification<UserObjectMessageParameter>(new UserObjectMessageParameter
            {
                UserName = userName,
                Data = itemImportResult,
                Message = reasonMessage
            }, nameof(NotifyCatalogItemImportFailed));
        }

        /// <summary>
        /// remainingCount is carried unchanged as Number, and no range is checked here.
        /// </summary>
        public void NotifyGlobalLineItemImportCountChanged(string userName, int remainingCount)
        {
            this.PostNotification<UserNumberParameter>(new UserNumberParameter
            {
                UserName = userName,
                Number = remainingCount
            }, nameof(NotifyGlobalLineItemImportCountChanged));
        }

        public void NotifyGlobalLineItemImportFailed(string userName, int remainingCount, string reasonMessage)
        {
            this.PostNotification<UserNumberMessageParameter>(new UserNumberMessageParameter
            {
                UserName = userName,
                Number = remainingCount,
                Message = reasonMessage
            }, nameof(NotifyGlobalLineItemImportFailed));
        }

        public void NotifyGtcPackageItemImportCompleted(string userName, object itemImportResult)
        {
            this.PostNotification<UserObjectParameter>(new UserObjectParameter
            {
                UserName = userName,
                Data = itemImportResult
            }, nameof(NotifyGtcPackageItemImportCompleted));
        }

        public void NotifyGtcPackageItemImportFailed(string userName, object itemImportResult, string reasonMessage)
        {
            this.PostNotification<UserObjectMessageParameter>(new UserObjectMessageParameter
            {
                UserName = userName,
                Data = itemImportResult,
                Message = reasonMessage
            }, nameof(NotifyGtcPackageItemImportFailed));
        }
    }
}
