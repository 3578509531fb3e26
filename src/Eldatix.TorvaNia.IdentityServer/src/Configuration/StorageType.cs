/*
 * Enumerates two storage backends: the local file system or Azure.
 */
namespace Eldatix.TorvaNia.IdentityServer.Configuration
{
    internal enum StorageType
    {
        FileSystem,
        Azure
    }
}
