/*
 * Autofac module that registers one QueueClient, built from the connection string given to the
 * constructor, as the IQueueClient service.
 */
using Autofac;
using Eldatix.TorvaNia.Infrastructure.Storage.Queue;

namespace Eldatix.TorvaNia.Infrastructure.Storage
{
    public class AzureQueueModule : Module
    {
        private readonly string _connectionString;
        public bool IsPerRequest { get; set; }

        public AzureQueueModule(string connectionString)
        {
            _connectionString = connectionString;
        }

        protected override void Load(ContainerBuilder builder)
        {
            // SingleInstance means this lambda runs once, on first resolve, and every later
            // resolve gets that same client.
            builder.Register(context =>
            {
                return new QueueClient(_connectionString);
            }).As (typeof (IQueueClient)).SingleInstance();

            base.Load(builder);
        }
    }
}
