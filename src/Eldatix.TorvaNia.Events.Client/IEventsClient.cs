using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Events.Contracts;

namespace Eldatix.TorvaNia.Events.Client
{
    /// <summary>
    /// Client of the Administration events service: hands a device's events over for a customer.
    /// </summary>
    public interface IEventsClient
    {
        Task PostClientEventsAsync(ClientEvent[] events, int customerId, CancellationToken cancellationToken);
    }

    public interface IEventsClientFactory
    {
        IEventsClient Create();
    }

    public sealed class EventsClientFactory : IEventsClientFactory
    {
        public IEventsClient Create() => new EventsClient();
    }
}
