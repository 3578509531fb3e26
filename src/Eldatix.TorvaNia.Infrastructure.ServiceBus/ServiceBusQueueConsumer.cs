using System;
using System.Threading.Tasks;
using Azure.Messaging.ServiceBus;
using Eldatix.TorvaNia.Infrastructure.ServiceBus.Events;

namespace Eldatix.TorvaNia.Infrastructure.ServiceBus
{
    /// <summary>
    /// Receives the messages of one Service Bus queue while started, one at a time, each with a lock: the
    /// receiver confirms a message (removed from the queue) or returns it (received again).
    /// </summary>
    public sealed class ServiceBusQueueConsumer : IAsyncDisposable
    {
        private readonly ServiceBusClient _client;
        private readonly ServiceBusProcessor _processor;

        public ServiceBusQueueConsumer(string connectionString, string queueName)
        {
            _client = new ServiceBusClient(connectionString);
            _processor = _client.CreateProcessor(queueName, new ServiceBusProcessorOptions { AutoCompleteMessages = false, MaxConcurrentCalls = 1 });
            _processor.ProcessMessageAsync += args =>
            {
                MessageReceived?.Invoke(this, new MessageReceivedEventArgs(new ServiceBusQueueMessage(args)));
                return Task.CompletedTask;
            };
            _processor.ProcessErrorAsync += args =>
            {
                ExceptionOccurred?.Invoke(this, new ExceptionOccurredEventArgs(args.Exception));
                return Task.CompletedTask;
            };
        }

        public event EventHandler<MessageReceivedEventArgs> MessageReceived;

        public event EventHandler<ExceptionOccurredEventArgs> ExceptionOccurred;

        public Task StartAsync() => _processor.IsProcessing ? Task.CompletedTask : _processor.StartProcessingAsync();

        public Task StopAsync() => _processor.IsProcessing ? _processor.StopProcessingAsync() : Task.CompletedTask;

        public async ValueTask DisposeAsync()
        {
            await _processor.DisposeAsync().ConfigureAwait(false);
            await _client.DisposeAsync().ConfigureAwait(false);
        }
    }
}
