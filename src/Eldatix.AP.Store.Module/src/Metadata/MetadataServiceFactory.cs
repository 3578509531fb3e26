/*
 * Builds the installer and package metadata services for a storage type string, handing them the
 * containers, table connection string and auto-publish flag given at construction. The type is
 * matched case-insensitively against "cdstorage-cache" and "tablestorage", and any other value
 * throws ArgumentException.
 */
using System;
using System.Threading.Tasks;
using Eldatix.AP.Store.Module.Metadata.CDStorage;
using Eldatix.AP.Store.Module.Metadata.TableStorage;
using Eldatix.AP.Store.Module.Storage;

namespace Eldatix.AP.Store.Module.Metadata
{
    internal class MetadataServiceFactory
    {
        private readonly ApsContainers _apsContainers;
        private readonly string _tableStorageConnectionString;
        private readonly bool _autoPublishApplications;

        public MetadataServiceFactory(
            ApsContainers apsContainers,            
            string tableStorageConnectionString,
            bool autoPublishApplications)
        {
            _apsContainers = apsContainers;           
            _tableStorageConnectionString = tableStorageConnectionString;
            _autoPublishApplications = autoPublishApplications;
        }


        public IInstallerMetadataService CreateInstallerMetadataService(string storageType)
        {
            // Both supported types share the blob-backed installer service; a null storageType
            // throws NullReferenceException from ToLowerInvariant rather than ArgumentException.
            switch (storageType.ToLowerInvariant())
            {
                case "cdstorage-cache":
                case "tablestorage":
                    return new InstallerMetadataServiceCdStorageNoCache(_apsContainers);
            }

            throw new ArgumentException($"Storage type {storageType} is not supported.", nameof(storageType));
        }

        public IPackageMetadataService CreatePackageService(string storageType)
        {
            switch (storageType.ToLowerInvariant())
            {
                case "cdstorage-cache":
                    var md = new PackageMetadataServiceCdStorageMemoryCache(_apsContainers, _autoPublishApplications);
                    // Starts the storage sync on a thread-pool thread without awaiting it, so the
                    // service is returned at once; a read arriving before the sync finishes blocks
                    // on the same Lazy until it completes.
                    Task.Run(() => md.EagerInitialize());
                    return md;
                case "tablestorage":
                    // Table storage receives only the connection string, so the containers and the
                    // auto-publish flag play no part in it.
                    return new PackageMetadataServiceTableStorage(_tableStorageConnectionString);

                default:
                    throw new ArgumentException($"Storage type {storageType} is not supported.", nameof(storageType));
            }
        }
    }
}
