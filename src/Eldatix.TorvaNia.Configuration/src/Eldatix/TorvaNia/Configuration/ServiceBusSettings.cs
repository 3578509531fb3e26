
/*
 * Binds the ServiceBus section into a cached object holding a connection string, a topic name and
 * a queue name.
 */
namespace Eldatix.TorvaNia.Configuration
{
    public sealed class ServiceBusSettings : Settings<ServiceBusSettings>
    {
        private static ServiceBusSettings _settings = new ServiceBusSettings();

        public static ServiceBusSettings Instance => _settings.Get();

        public ServiceBusSettings() : base(sectionName: "ServiceBus" )
        {
        }

        /// <summary>
        /// Adds nothing beyond the base hook, which is empty.
        /// </summary>
        public override void Init()
        {
            base.Init();
        }

        public string ConnectionString { get; set; }
        public string MessagingTopic { get; set; }
        public string PriceUpdateQueueName { get; set; }
    }
}
