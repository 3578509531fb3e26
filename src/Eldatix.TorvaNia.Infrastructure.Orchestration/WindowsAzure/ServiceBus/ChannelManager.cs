using System;
using Azure.Messaging.ServiceBus;

namespace Eldatix.TorvaNia.Infrastructure.Orchestration.WindowsAzure.ServiceBus
{
    /// <summary>
    /// Holds the connection to one Service Bus namespace, opened on first use and shared by every
    /// client created from it.
    /// </summary>
    public sealed class ChannelManager : IDisposable
    {
        private readonly Lazy<ServiceBusClient> _client;

        public ChannelManager(string connectionString, ServiceBusClientOptions options = null)
        {
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                throw new ArgumentException("Service Bus connection string is not set", nameof(connectionString));
            }

            _client = new Lazy<ServiceBusClient>(() => new ServiceBusClient(connectionString, options ?? new ServiceBusClientOptions()));
        }

        internal ServiceBusClient Client => _client.Value;

        public void Dispose()
        {
            if (_client.IsValueCreated)
            {
                _client.Value.DisposeAsync().AsTask().GetAwaiter().GetResult();
            }
        }
    }
}
