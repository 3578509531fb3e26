using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Azure.Messaging.ServiceBus;
using Eldatix.TorvaNia.Infrastructure.Orchestration.WindowsAzure.ServiceBus;

namespace Eldatix.TorvaNia.Infrastructure.Orchestration.Notification
{
    /// <summary>
    /// Reads one topic subscription. Receiving starts with the first Subscribe and stops on Dispose.
    /// Messages are completed only by the handlers.
    /// </summary>
    internal sealed class NotificationClient : INotificationClient, IDisposable
    {
        private readonly object _syncRoot = new object();
        private readonly List<Func<INotificationMessage, CancellationToken, Task>> _handlers = new List<Func<INotificationMessage, CancellationToken, Task>>();
        private readonly ChannelManager _channelManager;
        private readonly string _topicName;
        private readonly string _subscriptionName;
        private ServiceBusProcessor _processor;

        public NotificationClient(ChannelManager channelManager, string topicName, string subscriptionName)
        {
            _channelManager = channelManager;
            _topicName = topicName;
            _subscriptionName = subscriptionName;
        }

        public void Subscribe(Func<INotificationMessage, CancellationToken, Task> handler)
        {
            lock (_syncRoot)
            {
                _handlers.Add(handler);
                if (_processor != null)
                {
                    return;
                }

                _processor = _channelManager.Client.CreateProcessor(_topicName, _subscriptionName, new ServiceBusProcessorOptions { AutoCompleteMessages = false });
                _processor.ProcessMessageAsync += OnMessageAsync;
                _processor.ProcessErrorAsync += OnErrorAsync;
                _processor.StartProcessingAsync().GetAwaiter().GetResult();
            }
        }

        private async Task OnMessageAsync(ProcessMessageEventArgs args)
        {
            Func<INotificationMessage, CancellationToken, Task>[] handlers;
            lock (_syncRoot)
            {
                handlers = _handlers.ToArray();
            }

            var message = new NotificationMessage(args);
            foreach (var handler in handlers)
            {
                await handler(message, args.CancellationToken).ConfigureAwait(false);
            }
        }

        private static Task OnErrorAsync(ProcessErrorEventArgs args)
        {
            Trace.TraceError($"Notification channel '{args.EntityPath}' failed: {args.Exception.Message}");
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            ServiceBusProcessor processor;
            lock (_syncRoot)
            {
                processor = _processor;
                _processor = null;
            }

            processor?.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Completing twice (two handlers accepting one message) completes it once.
        /// </summary>
        private sealed class NotificationMessage : INotificationMessage
        {
            private readonly ProcessMessageEventArgs _args;
            private Task _completion;

            public NotificationMessage(ProcessMessageEventArgs args) => _args = args;

            public string ContentType => _args.Message.ContentType;

            public T GetContent<T>()
            {
                var body = _args.Message.Body;
                if (typeof(T) == typeof(string))
                {
                    return (T)(object)body.ToString();
                }

                if (typeof(T) == typeof(byte[]))
                {
                    return (T)(object)body.ToArray();
                }

                return body.ToObjectFromJson<T>();
            }

            public Task CompleteAsync() => _completion ?? (_completion = _args.CompleteMessageAsync(_args.Message));
        }
    }
}
