/*
 * Posts the stages of a user's Excel imports and exports (started, completed, failed) to the
 * ImportExportNotifications controller. Each method wraps its arguments in a parameter object, and
 * the base class turns the method name into the route. Renaming a method therefore changes the
 * endpoint it hits. The result or parameter object is passed through untyped as Data.
 */
namespace Eldatix.TorvaNia.Notifications.Client.Administration
{
    using System;

    using Eldatix.TorvaNia.Notifications.Client.Contracts;
    using Eldatix.TorvaNia.Notifications.Parameters;

    public class ImportExportNotificationClient : AdministrationNotificationClientBase, IImportExportNotificationClient
    {
        private static readonly Lazy<IImportExportNotificationClient> _instance = new Lazy<IImportExportNotificationClient>(() => new ImportExportNotificationClient(), true);

        public static IImportExportNotificationClient Instance = _instance.Value;

        public ImportExportNotificationClient()
            : base("ImportExportNotifications")
        {
        }

        public void NotifyExcelExportCompleted(string userName, object excelExportResult)
        {
            this.PostNotification(new UserObjectParameter { UserName = userName, Data = excelExportResult });
        }

        /// <summary>
        /// The failure variants add the reason as Message, which is why they use
        /// UserObjectMessageParameter rather than UserObjectParameter.
        /// </summary>
        public void NotifyExcelExportFailed(string userName, object excelExportResult, string reason)
        {
            this.PostNotification(
                new UserObjectMessageParameter { UserName = userName, Data = excelExportResult, Message = reason });
        }

        public void NotifyExcelExportStarted(string userName, object excelExportResult)
        {
            this.PostNotification(new UserObjectParameter { UserName = userName, Data = excelExportResult });
        }

        public void NotifyExcelImportCompleted(string userName, object excelImportResult)
        {
            this.PostNotification(new UserObjectParameter { UserName = userName, Data = excelImportResult });
        }

        public void NotifyExcelImportFailed(string userName, object excelImportResult, string reason)
        {
            this.PostNotification(
                new UserObjectMessageParameter { UserName = userName, Data = excelImportResult, Message = reason });
        }

        /// <summary>
        /// Unlike the other methods, the start of an import sends the import parameter as Data
        /// instead of a result.
        /// </summary>
        public void NotifyExcelImportStarted(string userName, object excelImportParameter)
        {
            this.PostNotification(new UserObjectParameter { UserName = userName, Data = excelImportParameter });
        }
    }
}
