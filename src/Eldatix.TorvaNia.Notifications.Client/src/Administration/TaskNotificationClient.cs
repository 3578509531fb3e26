/*
 * Posts task lifecycle notifications through the administration base, configured with the name
 * "TaskNotifications". The started, completed, failed and canceled methods all send the same
 * UserTaskParameter of user name, task name and task id. Progress reports add a customer id and an
 * arbitrary data object. As in the stock client, the shared instance is created while the static
 * fields initialize.
 */
using System;
using Eldatix.TorvaNia.Notifications.Client.Contracts;
using Eldatix.TorvaNia.Notifications.Parameters;

namespace Eldatix.TorvaNia.Notifications.Client.Administration
{
    public class TaskNotificationClient : AdministrationNotificationClientBase, ITaskNotificationClient
    {
        private static readonly Lazy<ITaskNotificationClient> _instance = new Lazy<ITaskNotificationClient>(() => new TaskNotificationClient());

        /// <summary>
        /// This must remain after _instance: static initializers run in order, and reading Value on
        /// a still-null field would fail type initialization.
        /// </summary>
        public static ITaskNotificationClient Instance = _instance.Value;

        public TaskNotificationClient() :
            base("TaskNotifications")
        { }

        public void NotifyTaskCompleted(string userName, string taskName, Guid taskId)
        {
            PostNotification(new UserTaskParameter() { UserName = userName, TaskName = taskName, TaskId = taskId});
        }

        public void NotifyTaskFailed(string userName, string taskName, Guid taskId)
        {
            PostNotification(new UserTaskParameter() { UserName = userName, TaskName = taskName, TaskId = taskId });
        }

        public void NotifyTaskCanceled(string userName, string taskName, Guid taskId)
        {
            PostNotification(new UserTaskParameter() { UserName = userName, TaskName = taskName, TaskId = taskId });
        }

        public void NotifyTaskStarted(string userName, string taskName, Guid taskId)
        {
            PostNotification(new UserTaskParameter() { UserName = userName, TaskName = taskName, TaskId = taskId });
        }

        /// <summary>
        /// progressData is passed through untyped as Data, with no check here, so null reaches the
        /// base unchanged.
        /// </summary>
        public void NotifyTaskProgressReport(string userName, int customerId, string taskName, Guid taskId, object progressData)
        {
            PostNotification(new UserTaskObjectParameter()
            {
                UserName = userName,
                CustomerId = customerId,
                TaskName = taskName,
                TaskId = taskId,
                Data = progressData
            });
        }
    }
}
