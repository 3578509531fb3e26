/*
 * Declares started, completed and failed notifications for Excel import and export. Each carries
 * the user name and an untyped result object, and the failed variants also carry a reason.
 */
namespace Eldatix.TorvaNia.Notifications.Client.Contracts
{
    public interface IImportExportNotificationClient
    {
        void NotifyExcelImportStarted(string userName, object excelImportResult);

        void NotifyExcelImportCompleted(string userName, object excelImportResult);

        void NotifyExcelImportFailed(string userName, object excelImportResult, string reason);

        void NotifyExcelExportStarted(string userName, object excelImortResult);

        void NotifyExcelExportCompleted(string userName, object excelExportResult);

        void NotifyExcelExportFailed(string userName, object excelExportResult, string reason);
	}
}
