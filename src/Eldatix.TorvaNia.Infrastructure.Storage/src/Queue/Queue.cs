/*
 * Wraps one Azure storage queue for a dequeue, process and remove cycle. Messages read by
 * DequeueMany stay hidden for VisibilityTimeOut, ExtendTimeLimit restarts that window, and Remove
 * deletes a handled message. Each QueueMessage keeps the SDK message, so the instance returned by
 * DequeueMany is the one to pass back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.WindowsAzure.Storage.Queue;

namespace Eldatix.TorvaNia.Infrastructure.Storage.Queue
{
    internal class Queue : IQueue
    {
        private readonly CloudQueue _cloudQueue;

        public TimeSpan VisibilityTimeOut { get; set; } = TimeSpan.FromMinutes(1);

        public Queue(CloudQueueClient cloudClient, string queueName)
        {
            // Names are lowercased, so "Orders" and "orders" address the same queue. The blocking
            // existence check and creation run each time a Queue is constructed.
            _cloudQueue = cloudClient.GetQueueReference(queueName.ToLower());
            _cloudQueue.CreateIfNotExists();
        }

        public QueueMessage Enqueue(string content)
        {
            var queueMessage = new QueueMessage(new CloudQueueMessage(content));
            _cloudQueue.AddMessage(queueMessage.CloudQueueMessage);

            return queueMessage;
        }

        public IReadOnlyCollection<QueueMessage> DequeueMany(int numberOfMessages)
        {
            var queueMessages = _cloudQueue.GetMessages(numberOfMessages, VisibilityTimeOut).Select(x => new QueueMessage(x)).ToArray();
            return queueMessages;
        }

        public void ExtendTimeLimit(QueueMessage message)
        {
            _cloudQueue.UpdateMessage(message.CloudQueueMessage, VisibilityTimeOut, MessageUpdateFields.Visibility);
        }

        public void Remove(QueueMessage message)
        {
            _cloudQueue.DeleteMessage(message.CloudQueueMessage);
        }
    }
}
