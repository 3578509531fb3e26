using System.Threading.Tasks;
using Azure.Messaging.ServiceBus;
using Newtonsoft.Json;

namespace Eldatix.TorvaNia.Infrastructure.ServiceBus
{
    /// <summary>
    /// A received queue message: its content type names what it holds, its body is that as JSON.
    /// </summary>
    public sealed class ServiceBusQueueMessage
    {
        private readonly ProcessMessageEventArgs _args;

        internal ServiceBusQueueMessage(ProcessMessageEventArgs args)
        {
            _args = args;
        }

        public string ContentType => _args.Message.ContentType;

        public T GetData<T>() => JsonConvert.DeserializeObject<T>(_args.Message.Body.ToString());

        /// <summary>
        /// Removes the message from the queue.
        /// </summary>
        public Task ConfirmAsync() => _args.CompleteMessageAsync(_args.Message);

        /// <summary>
        /// Gives the message back to the queue, to be received again.
        /// </summary>
        public Task ReturnAsync() => _args.AbandonMessageAsync(_args.Message);
    }
}
