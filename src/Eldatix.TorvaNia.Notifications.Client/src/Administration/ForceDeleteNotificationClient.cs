/*
 * Reports the outcome of a forced user deletion to the ForceDeleteNotifications controller. There
 * is one method per outcome, so each lands on its own route.
 */
namespace Eldatix.TorvaNia.Notifications.Client.Administration
{
    using System;

    using Eldatix.TorvaNia.Notifications.Client.Contracts;
    using Eldatix.TorvaNia.Notifications.Parameters;

    public class ForceDeleteNotificationClient : AdministrationNotificationClientBase, IForceDeleteNotificationClient
    {
        private static readonly Lazy<IForceDeleteNotificationClient> _instance = new Lazy<IForceDeleteNotificationClient>(() => new ForceDeleteNotificationClient(), true);

        public static IForceDeleteNotificationClient Instance = _instance.Value;

        public ForceDeleteNotificationClient()
            : base("ForceDeleteNotifications")
        {
        }

        public void NotifyForceDeleteCompleted(string userName)
        {
            this.PostNotification(new UserEmptyParameter{UserName = userName});
        }

        /// <summary>
        /// The failure carries the reason text in Message, so it uses UserTextParameter instead of
        /// the empty-payload parameter sent on completion.
        /// </summary>
        public void NotifyForceDeleteFailed(string userName, string reasonMessage)
        {
            this.PostNotification(new UserTextParameter { UserName = userName, Message = reasonMessage });
        }
    }
}
