// Stand-in for the Microsoft.AspNet.SignalR.ServiceBus3 package's UseServiceBus (not the real library). This
// stand-in keeps each application's connections in its own process and has no scale-out message bus, so a
// server configured for scale-out does not start.
namespace Microsoft.AspNet.SignalR
{
    using System;

    public static class ServiceBusDependencyResolverExtensions
    {
        public static IDependencyResolver UseServiceBus(this IDependencyResolver resolver, string connectionString, string topicPrefix)
        {
            throw new NotSupportedException("SignalR scale-out over Service Bus ('" + topicPrefix + "') is not available in this build.");
        }
    }
}
