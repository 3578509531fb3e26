using Eldatix.TorvaNia.Configuration;

namespace Eldatix.TorvaNia.Infrastructure.MongoDB
{
    internal sealed class MongoDbClientFactory : IMongoDbClientFactory
    {
        /// <summary>
        /// Each client uses the connection string and database from the shared settings, and the
        /// given collection for every type.
        /// </summary>
        public IMongoClient Create(string collectionName)
        {
            return new MongoClient(MongoDbSettings.Instance.ConnectionString, MongoDbSettings.Instance.Database, collectionName);
        }
    }
}
