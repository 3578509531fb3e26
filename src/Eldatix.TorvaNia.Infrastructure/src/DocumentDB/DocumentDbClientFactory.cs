/*
 * Creates a DocumentDbClient for a collection, using either the global DocumentDbSettings
 * connection string, key and database or explicitly passed values.
 */
using Eldatix.TorvaNia.Configuration;

namespace Eldatix.TorvaNia.Infrastructure.DocumentDB
{
    internal class DocumentDbClientFactory : IDocumentDbClientFactory
    {
        public IDocumentDbClient Create(string collectionName)
        {
            return new DocumentDbClient(DocumentDbSettings.Instance.ConnectionString, DocumentDbSettings.Instance.Key, DocumentDbSettings.Instance.Database, collectionName);
        }

        /// <summary>
        /// The parameters take the key last, while the constructor takes it second, so the
        /// arguments are reordered here.
        /// </summary>
        public IDocumentDbClient Create(string connectionString, string databaseName, string collectionName, string key)
        {
            return new DocumentDbClient(connectionString, key, databaseName, collectionName);
        }
    }
}
