using System;

namespace Eldatix.TorvaNia.Notifications.Client.Contracts
{
    public interface ITaskNotificationClient
    {
        void NotifyTaskCompleted(string userName, string taskName, Guid taskId);

        void NotifyTaskFailed(string userName, string taskName, Guid taskId);

        void NotifyTaskCanceled(string userName, string taskName, Guid taskId);

        void NotifyTaskStarted(string userName, string taskName, Guid taskId);

        void NotifyTaskProgressReport(string userName, int customerId, string taskName, Guid taskId, object progressData);
    }
}
