using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Infrastructure.DocumentDB;
using Eldatix.TorvaNia.Infrastructure.MongoDB;

namespace Eldatix.TorvaNia.Infrastructure.NonSql
{
    /// <summary>
    /// Creates MongoDB clients when ApplicationConfiguration.UseMongoDb is set (on-premise), else
    /// Cosmos DB clients.
    /// </summary>
    public class NonSqlClientFactory : INonSqlClientFactory
    {
        public INonSqlWriteOnlyClient CreateWriteOnlyClient(string database, string collection)
        {
            return (INonSqlWriteOnlyClient)Create(database, collection);
        }

        public INonSqlReadOnlyClient CreateChangeTrackingReadOnlyClient()
        {
            return (INonSqlReadOnlyClient)Create(ChangeTrackingSettings.Instance.Database, ChangeTrackingSettings.Instance.Collection);
        }

        private static object Create(string database, string collection)
        {
            if (ApplicationConfiguration.UseMongoDb)
            {
                return new MongoClient(MongoDbSettings.Instance.ConnectionString, database, collection);
            }

            return new DocumentDbClient(DocumentDbSettings.Instance.ConnectionString, DocumentDbSettings.Instance.Key, database, collection);
        }
    }
}
