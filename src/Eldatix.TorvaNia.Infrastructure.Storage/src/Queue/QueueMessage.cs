/*
 * Wraps an SDK queue message, exposing its body as a string and converting to string implicitly.
 * The SDK message stays internal, for the queue's update and delete calls.
 */
using Microsoft.WindowsAzure.Storage.Queue;

namespace Eldatix.TorvaNia.Infrastructure.Storage.Queue
{
    public class QueueMessage
    {
        public string StringValue => CloudQueueMessage.AsString;

        internal CloudQueueMessage CloudQueueMessage { get; private set; }

        public QueueMessage(CloudQueueMessage message)
        {
            CloudQueueMessage = message;
        }

        public static implicit operator string(QueueMessage message)
        {
            return message.StringValue;
        }
    }
}
