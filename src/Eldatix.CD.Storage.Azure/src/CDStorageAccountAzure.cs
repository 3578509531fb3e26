using System;
using Microsoft.WindowsAzure.Storage;
using Eldatix.CD.Storage.Blob;

namespace Eldatix.CD.Storage
{
    /// <summary>
    /// Implementation wrapping Azure storage
    /// </summary>
    public sealed class CDStorageAccountAzure : ICDStorageAccount
    {
        public string ConnectionString { get; }

        /// <summary>
        /// Create a CDStorageAccount using the "connectionString" constructor parameter
        /// as a string representation of the Azure storage connection string
        /// </summary>
        /// <param name="connectionString"></param>
        public CDStorageAccountAzure(string connectionString)
        {
            // Only null is rejected here. The string is parsed by CDBlobClientAzure, so a
            // malformed one fails at CreateBlobClient.
            if (connectionString == null)
                throw new ArgumentNullException(nameof(connectionString));

            this.ConnectionString = connectionString;
        }
		
        /// <summary>
        /// Returns a new <see cref="CDBlobClientAzure"/>
        /// </summary>
        /// <returns></returns>
        public ICDBlobClient CreateBlobClient()
        {
            // Each call parses the string again and returns a new client.
            return new CDBlobClientAzure(ConnectionString);
        }
    }
}
