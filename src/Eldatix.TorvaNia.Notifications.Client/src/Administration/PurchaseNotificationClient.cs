/*
 * Sends purchase, consignment-invoice, service-order and scheduled-script notifications for a
 * user. Every method builds one object from the shared parameter types and passes it to the
 * inherited PostNotification with its own name taken by nameof. The base is given the name
 * "PurchaseNotifications". Events about a single order or invoice wrap its id in a one-element Ids
 * array, giving the receiver the same shape as bulk deletions. The client holds no state of its
 * own.
 */
using System;

using Eldatix.TorvaNia.Notifications.Client.Contracts;
using Eldatix.TorvaNia.Notifications.Parameters;

namespace Eldatix.TorvaNia.Notifications.Client.Administration
{
    public class PurchaseNotificationClient : AdministrationNotificationClientBase, IPurchaseNotificationClient
    {
        /// <summary>
        /// Declared before Instance so the initializer below finds it set, and reading Value there
        /// creates the client at type initialization.
        /// </summary>
        private static readonly Lazy<IPurchaseNotificationClient> _instance =
            new Lazy<IPurchaseNotificationClient>(() => new PurchaseNotificationClient());

        /// <summary>
        /// Hides the inherited Instance behind the purchase-specific interface type.
        /// </summary>
        public static new IPurchaseNotificationClient Instance = _instance.Value;

        public PurchaseNotificationClient()
            : base("PurchaseNotifications")
        {
        }

        public void NotifyConsignmentInvoiceCheckDisabled(string userName)
        {
            // UserEmptyParameter carries only the user name, so this event has no payload.
            this.PostNotification<UserEmptyParameter>(new UserEmptyParameter
            {
                UserName = userName
            }, nameof(NotifyConsignmentInvoiceCheckDisabled));
        }

        public void NotifyConsignmentInvoicePreviewPrepared(string userName, object previewData)
        {
            this.PostNotification<UserObjectParameter>(new UserObjectParameter
            {
                UserName = userName,
                Data = previewData
            }, nameof(NotifyConsignmentInvoicePreviewPrepared));
        }

        /// <summary>
        /// Invoices reuse OrderParameter: invoiceId travels in OrderId and format in Message, so a
        /// receiver must read them under those names.
        /// </summary>
        public void NotifyConsignmentInvoiceSendingFailed(string userName, string invoiceId, string target, string format)
        {
            this.PostNotification<OrderParameter>(new OrderParameter
            {
                UserName = userName,
                OrderId = invoiceId,
                Target = target,
                Message = format
            }, nameof(NotifyConsignmentInvoiceSendingFailed));
        }

        public void NotifyConsignmentInvoiceSendingStarted(string userName, string invoiceId)
        {
            // The single id becomes a one-element array, and a null invoiceId still yields an
            // array of length one holding null.
            this.PostNotification<UserEntityIdsParameter>(new UserEntityIdsParameter
            {
                UserName = userName,
                Ids = new[] { invoiceId }
            }, nameof(NotifyConsignmentInvoiceSendingStarted));
        }

        public void NotifyConsignmentInvoiceSendingFinishedWithErrors(string userName, string invoiceId)
        {
            this.PostNotification<UserEntityIdsParameter>(new UserEntityIdsParameter
            {
                UserName = userName,
                Ids = new[] { invoiceId }
            }, nameof(NotifyConsignmentInvoiceSendingFinishedWithErrors));
        }

        public void NotifyConsignmentInvoiceSentSuccessfully(string userName, object consignmentInvoice)
        {
            this.PostNotification<UserObjectParameter>(new UserObjectParameter
            {
                UserName = userName,
                Data = consignmentInvoice
            }, nameof(NotifyConsignmentInvoiceSentSuccessfully));
        }

        /// <summary>
        /// orderIds is assigned to Ids as given, and a null or empty array is posted with no check
        /// here.
        /// </summary>
        public void NotifyOrdersDeleted(string userName, string[] orderIds)
        {
            this.PostNotification<UserEntityIdsParameter>(new UserEntityIdsParameter
            {
                UserName = userName,
                Ids = orderIds
            }, nameof(NotifyOrdersDeleted));
        }

        /// <summary>
        /// Same field mapping as the invoice failure: orderId goes to OrderId, target to Target and
        /// format to Message.
        /// </summary>
        public void NotifyOrderSendingFailed(string userName, string orderId, string target, string format)
        {
            this.PostNotification<OrderParameter>(new OrderParameter
            {
                UserName = userName,
                OrderId = orderId,
                Target = target,
                Message = format
            }, nameof(NotifyOrderSendingFailed));
        }

        /// <summary>
        /// Only the user and the format text in Message are sent, with no order id.
        /// </summary>
        public void NotifyOrderPreviewFailed(string userName, string format)
        {
            this.PostNotification<UserTextParameter>(new UserTextParameter
            {
                UserName = userName,
                Message = format
            }, nameof(NotifyOrderPreviewFailed));
        }

        public void NotifyInvoicePreviewFailed(string userName, string format)
        {
            this.PostNotification<UserTextParameter>(new UserTextParameter
            {
                UserName = userName,
                Message = format
            }, nameof(NotifyInvoicePreviewFailed));
        }

        /// <summary>
        /// Success and failure of an order send post the same OrderParameter shape and differ only
        /// in the method name.
        /// </summary>
        public void NotifyOrderSendingSuccess(string userName, string orderId, string target, string format)
        {
            this.PostNotification<OrderParameter>(new OrderParameter
            {
                UserName = userName,
                OrderId = orderId,
                Target = target,
                Message = format
            }, nameof(NotifyOrderSendingSuccess));
        }

        /// <summary>
        /// Like the invoice start event, the order id is wrapped in a one-element array.
        /// </summary>
        public void NotifyOrderSendingStarted(string userName, string orderId)
        {
            this.PostNotification<UserEntityIdsParameter>(new UserEntityIdsParameter
            {
                UserName = userName,
                Ids = new[] { orderId }
            }, nameof(NotifyOrderSendingStarted));
        }

        public void NotifyOrderSendingFinishedWithErrors(string userName, string orderId)
        {
            this.PostNotification<UserEntityIdsParameter>(new UserEntityIdsParameter
            {
                UserName = userName,
                Ids = new[] { orderId }
            }, nameof(NotifyOrderSendingFinishedWithErrors));
        }

        /// <summary>
        /// The order object goes into Data untyped, and its shape on the wire is left to
        /// PostNotification.
        /// </summary>
        public void NotifyOrderSentSuccessfully(string userName, object order)
        {
            this.PostNotification<UserObjectParameter>(new UserObjectParameter
            {
                UserName = userName,
                Data = order
            }, nameof(NotifyOrderSentSuccessfully));
        }

        /// <summary>
        /// The cancelled item is sent whole in Data, whereas deletions send only ids.
        /// </summary>
        public void NotifyPurchaseOrderItemCancelled(string userName, object purchaseOrderItem)
        {
            this.PostNotification<UserObjectParameter>(new UserObjectParameter
            {
                UserName = userName,
                Data = purchaseOrderItem
            }, nameof(NotifyPurchaseOrderItemCancelled));
        }

        /// <summary>
        /// Item deletions pass the caller's id array straight into Ids, as order deletions do.
        /// </summary>
        public void NotifyPurchaseOrderItemsDeleted(string userName, string[] orderItemIds)
        {
            this.PostNotification<UserEntityIdsParameter>(new UserEntityIdsParameter
            {
                UserName = userName,
                Ids = orderItemIds
            }, nameof(NotifyPurchaseOrderItemsDeleted));
        }

        /// <summary>
        /// Invoice and purchase-order previews post the same UserObjectParameter shape, and only
        /// the method name distinguishes them.
        /// </summary>
        public void NotifyPurchaseOrderPreviewPrepared(string userName, object previewData)
        {
            this.PostNotification<UserObjectParameter>(new UserObjectParameter
            {
                UserName = userName,
                Data = previewData
            }, nameof(NotifyPurchaseOrderPreviewPrepared));
        }

        public void NotifyServiceOrderItemScrapped(string userName, object serviceOrderItem)
        {
            this.PostNotification<UserObjectParameter>(new UserObjectParameter
            {
                UserName = userName,
                Data = serviceOrderItem
            }, nameof(NotifyServiceOrderItemScrapped));
        }

        public void NotifyServiceOrderItemsDeleted(string userName, string[] orderItemIds)
        {
            this.PostNotification<UserEntityIdsParameter>(new UserEntityIdsParameter
            {
                UserName = userName,
                Ids = orderItemIds
            }, nameof(NotifyServiceOrderItemsDeleted));
        }

        public void NotifyScheduledScriptRunCompleted(string userName, object scheduledScript)
        {
            this.PostNotification<UserObjectParameter>(new UserObjectParameter
            {
                UserName = userName,
                Data = scheduledScript
            }, nameof(NotifyScheduledScriptRunCompleted));
        }

        /// <summary>
        /// A failed script run sends only its id and name through UserScriptParameter, while a
        /// completed run sends the whole script object as Data.
        /// </summary>
        public void NotifyScheduledScriptRunFailed(string userName, string id, string name)
        {
            this.PostNotification<UserScriptParameter>(new UserScriptParameter
            {
                UserName = userName,
                Id = id,
                Name = name
            }, nameof(NotifyScheduledScriptRunFailed));
        }
    }
}
