namespace Eldatix.TorvaNia.Infrastructure.Orchestration
{
    /// <summary>
    /// Names the topic that messages are published to (PublisherName) and the subscription that a
    /// notification client reads by default (SubscriberName).
    /// </summary>
    public sealed class OrchestrationConfiguration
    {
        public string PublisherName { get; set; }

        public string SubscriberName { get; set; }
    }
}
