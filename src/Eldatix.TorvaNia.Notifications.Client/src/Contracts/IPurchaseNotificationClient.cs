/*
 * Declares user-scoped notifications for purchase orders, consignment invoices, order items and
 * scheduled script runs. Members pass string ids, untyped objects for previews and sent documents,
 * or the target and format as strings for sending results.
 */
namespace Eldatix.TorvaNia.Notifications.Client.Contracts
{
    public interface IPurchaseNotificationClient
    {
        void NotifyOrderSendingStarted(string userName, string orderId);

        void NotifyOrderSendingFinishedWithErrors(string userName, string orderId);

        void NotifyPurchaseOrderPreviewPrepared(string userName, object previewData);

        void NotifyOrderSentSuccessfully(string userName, object order);

        /// <summary>
        /// Sending failure and sending success are separate members that take the same id, target
        /// and format arguments.
        /// </summary>
        void NotifyOrderSendingFailed(string userName, string orderId, string target, string format);

        void NotifyOrderPreviewFailed(string userName, string format);

        void NotifyInvoicePreviewFailed(string userName, string format);

        void NotifyOrderSendingSuccess(string userName, string orderId, string target, string format);

        void NotifyConsignmentInvoiceSendingStarted(string userName, string invoiceId);

        void NotifyConsignmentInvoiceSendingFinishedWithErrors(string userName, string invoiceId);

        void NotifyConsignmentInvoicePreviewPrepared(string userName, object previewData);

        void NotifyConsignmentInvoiceSentSuccessfully(string userName, object consignmentInvoice);

        void NotifyConsignmentInvoiceSendingFailed(string userName, string invoiceId, string target, string format);

        void NotifyConsignmentInvoiceCheckDisabled(string userName);

        void NotifyPurchaseOrderItemCancelled(string userName, object purchaseOrderItem);

        void NotifyServiceOrderItemScrapped(string userName, object serviceOrderItem);

        /// <summary>
        /// Bulk deletions pass arrays of ids, like the array-based deletion notifications of the
        /// stock client.
        /// </summary>
        void NotifyPurchaseOrderItemsDeleted(string userName, string[] orderItemIds);

        void NotifyServiceOrderItemsDeleted(string userName, string[] orderItemIds);

        void NotifyOrdersDeleted(string userName, string[] orderIds);

		void NotifyScheduledScriptRunCompleted(string userName, object scheduledScript);

		/// <summary>
		/// A failed run reports the script's id and name as strings, while a completed run passes
		/// the whole script object.
		/// </summary>
		void NotifyScheduledScriptRunFailed(string userName, string id, string name);
	}
}
