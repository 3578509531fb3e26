using System;
using Eldatix.TorvaNia.Infrastructure.Orchestration.Notification;
using Eldatix.TorvaNia.Infrastructure.Orchestration.WindowsAzure.ServiceBus;

namespace Eldatix.TorvaNia.Infrastructure.Orchestration.Manager
{
    public sealed class OrchestrationManager : IOrchestrationManager
    {
        private readonly ChannelManager _channelManager;
        private readonly OrchestrationConfiguration _configuration;

        public OrchestrationManager(ChannelManager channelManager, OrchestrationConfiguration configuration)
        {
            _channelManager = channelManager ?? throw new ArgumentNullException(nameof(channelManager));
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }

        public INotificationClient CreateNotificationClient(string subscriber = null)
            => new NotificationClient(_channelManager, _configuration.PublisherName, subscriber ?? _configuration.SubscriberName);
    }
}
