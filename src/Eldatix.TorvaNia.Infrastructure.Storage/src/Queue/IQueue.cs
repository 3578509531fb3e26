using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Infrastructure.Storage.Queue
{
    /// <summary>
    /// One message queue (implemented by Queue).
    /// </summary>
    public interface IQueue
    {
        TimeSpan VisibilityTimeOut { get; set; }

        QueueMessage Enqueue(string content);

        IReadOnlyCollection<QueueMessage> DequeueMany(int numberOfMessages);

        void ExtendTimeLimit(QueueMessage message);

        void Remove(QueueMessage message);
    }

    public interface IQueueClient
    {
        TimeSpan DefaultVisibilityTimeOut { get; set; }

        IQueue GetQueue(string queueName, TimeSpan? visibilityTimeOut = default(TimeSpan?));
    }
}
