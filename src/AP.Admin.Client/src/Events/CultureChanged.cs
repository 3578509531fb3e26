/*
 * Prism pub/sub event with a string payload, published through the event aggregator.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace Eldatix.CD.Admin.Client.Events
{
    public class CultureChanged : PubSubEvent<string>
    {
    }
}
