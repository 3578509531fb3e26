using System;
using System.Linq;
using System.Net.Http;
using Eldatix.CD.Storage.Blob;

namespace Eldatix.CD.Storage
{
    /// <summary>
    ///     Provides access to CD storage service over HTTP.
    /// </summary>
    public sealed class CDStorageAccountHttp : ICDStorageAccount
    {
        /// <summary>
        ///     The connection string.
        /// </summary>
        public string ConnectionString { get; }

        /// <summary>
        ///     Gets the message handler which may be used for authentication or other special needs.
        /// </summary>
        public HttpMessageHandler MessageHandler { get; }

        /// <summary>
        ///     Create a new instance of <see cref="CDStorageAccountHttp" />.
        /// </summary>
        /// <param name="connectionString">Connection string</param>
        /// <param name="messageHandler">
        ///     Optional parameter. If a message handler is not provided, `new HttpClientHandler()` will
        ///     be used instead.
        /// </param>
        public CDStorageAccountHttp(string connectionString, HttpMessageHandler messageHandler = null)
        {
            if (connectionString == null)
            {
                throw new ArgumentNullException(nameof(connectionString));
            }

            if (connectionString.LastOrDefault() != '/')
            {
                connectionString += "/";
            }

            ConnectionString = connectionString;
            MessageHandler = messageHandler;
        }

        /// <summary>
        ///     Create a new blob client using HTTP storage provider.
        /// </summary>
        /// <returns>Blob client instance</returns>
        public ICDBlobClient CreateBlobClient()
        {
            // The string is parsed into a Uri on every call, so a malformed connection string
            // fails here, not in the constructor.
            return new CDBlobClientHttp(new Uri(ConnectionString), MessageHandler);
        }
    }
}
