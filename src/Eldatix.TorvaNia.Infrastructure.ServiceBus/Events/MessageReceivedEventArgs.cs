using System;

namespace Eldatix.TorvaNia.Infrastructure.ServiceBus.Events
{
    public sealed class MessageReceivedEventArgs : EventArgs
    {
        public MessageReceivedEventArgs(ServiceBusQueueMessage message)
        {
            Message = message;
        }

        public ServiceBusQueueMessage Message { get; }
    }

    public sealed class ExceptionOccurredEventArgs : EventArgs
    {
        public ExceptionOccurredEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }
}
