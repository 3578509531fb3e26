/*
 * Single shared instance that reads the storage section of CDStorageSettings and builds the
 * account type named there, Azure or file system, from the configured connection string. An
 * unknown type or missing settings throw InvalidOperationException, so bad configuration shows up
 * when an account is first requested.
 */
using Eldatix.CD.Storage;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Infrastructure.Storage.Providers.FileSystem;
using System;

namespace Eldatix.TorvaNia.Infrastructure.Storage
{
    public sealed class StorageManager
    {
        public static StorageManager Instance { get; } = new StorageManager();

        private StorageManager() { }

        public ICDStorageAccount GetAccount()
        {
            var storage = CDStorageSettings.Instance.Accounts?.Storage;
            if (storage != null)
            {
                // The match is case-sensitive, so "azure" falls to the default branch and throws.
                switch (storage.Type)
                {
                    case "Azure":
                        return new CDStorageAccountAzure(storage.ConnectionString);

                    case "FileSystem":
                        return new StorageAccountFileSystem(storage.ConnectionString);

                    default:
                        throw new InvalidOperationException($"Unknown storage type \"{storage.Type}\".");
                }
            }

            throw new InvalidOperationException("CDStorageSettings not found.");
        }
    }
}
