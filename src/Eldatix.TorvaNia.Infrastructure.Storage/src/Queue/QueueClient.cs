/*
 * Parses a storage connection string once and hands out Queue objects that share its
 * CloudQueueClient, each with its own visibility timeout.
 */
using System;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Queue;

namespace Eldatix.TorvaNia.Infrastructure.Storage.Queue
{
    internal class QueueClient : IQueueClient
    {
        private readonly CloudQueueClient _cloudQueueClient;
        public TimeSpan DefaultVisibilityTimeOut { get; set; } = TimeSpan.FromMinutes(1);

        public QueueClient(string connectionString)
        {
            var storageAccount = CloudStorageAccount.Parse(connectionString);
            _cloudQueueClient = storageAccount.CreateCloudQueueClient();
        }

        public IQueue GetQueue(string queueName, TimeSpan? visibilityTimeOut = default(TimeSpan?))
        {
            // A null timeout falls back to DefaultVisibilityTimeOut as it stands at this call.
            // Changing the default later leaves queues already returned unchanged.
            return new Queue(_cloudQueueClient, queueName) { VisibilityTimeOut = visibilityTimeOut ?? DefaultVisibilityTimeOut };
        }
    }
}
