/*
 * Registers a singleton MongoClient with no fixed collection, so each entity type gets its own
 * collection, plus a singleton factory for clients bound to one collection.
 */
using Autofac;
using Eldatix.TorvaNia.Configuration;

namespace Eldatix.TorvaNia.Infrastructure.MongoDB
{
    public class MongoDbModule : Module
    {
        private readonly string _connectionString;
        private readonly string _databaseName;

        /// <summary>
        /// Settings are read when the module is constructed, not when Load runs.
        /// </summary>
        public MongoDbModule()
        {
            _connectionString = MongoDbSettings.Instance.ConnectionString;
            _databaseName = MongoDbSettings.Instance.Database;
        }

        protected override void Load(ContainerBuilder builder)
        {
            builder.Register(x => new MongoClient(_connectionString, _databaseName))
                .As<IMongoClient>()
                .SingleInstance();
            builder.RegisterType<MongoDbClientFactory>().As<IMongoDbClientFactory>().SingleInstance();
        }
    }
}
