/*
 * Declares outcomes of catalog and Gtc package item imports, each with an untyped result. Global
 * line item imports report a remaining count instead. Failure members add a reason message.
 */
namespace Eldatix.TorvaNia.Notifications.Client.Contracts
{
    public interface IItemsImportNotificationClient
    {
        void NotifyCatalogItemImportCompleted(string userName, object itemImportResult);

        void NotifyCatalogItemImportFailed(string userName, object itemImportResult, string reasonMessage);

        void NotifyGtcPackageItemImportCompleted(string userName, object itemImportResult);

        void NotifyGtcPackageItemImportFailed(string userName, object itemImportResult, string reasonMessage);

        void NotifyGlobalLineItemImportCountChanged(string userName, int remainingCount);

        void NotifyGlobalLineItemImportFailed(string userName, int remainingCount, string reasonMessage);
    }
}
