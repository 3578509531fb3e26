/*
 * Sends a report-export notification. NotifyReportExportPrepared puts the user name and prepared
 * data into a UserObjectParameter and posts it through the inherited PostNotification under its
 * own method name, using the "ReportingNotifications" name passed to the base.
 */
using System;

using Eldatix.TorvaNia.Notifications.Client.Contracts;
using Eldatix.TorvaNia.Notifications.Parameters;

namespace Eldatix.TorvaNia.Notifications.Client.Administration
{
    public class ReportingNotificationClient : AdministrationNotificationClientBase, IReportingNotificationClient
    {
        /// <summary>
        /// Declared ahead of Instance so that initializer can read Value, which builds the client
        /// when the type initializes.
        /// </summary>
        private static readonly Lazy<IReportingNotificationClient> _instance =
            new Lazy<IReportingNotificationClient>(() => new ReportingNotificationClient());

        public static new IReportingNotificationClient Instance = _instance.Value;

        public ReportingNotificationClient()
            : base("ReportingNotifications")
        {
        }

        public void NotifyReportExportPrepared(string userName, object previewData)
        {
            this.PostNotification<UserObjectParameter>(new UserObjectParameter
            {
                UserName = userName,
                Data = previewData
            }, nameof(NotifyReportExportPrepared));
        }
    }
}
