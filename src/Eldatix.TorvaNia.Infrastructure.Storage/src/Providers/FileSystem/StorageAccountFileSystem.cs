/*
 * Treats the connection string as a root directory path, expanding environment variables such as
 * %TEMP%. It creates that directory at construction, so blob clients built from it start from an
 * existing root.
 */
using System;
using Eldatix.CD.Storage;
using Eldatix.CD.Storage.Blob;

namespace Eldatix.TorvaNia.Infrastructure.Storage.Providers.FileSystem {
  public sealed class StorageAccountFileSystem : ICDStorageAccount {
    public StorageAccountFileSystem(string connectionString) {
      if (connectionString == null) {
        throw new ArgumentNullException("connectionString");
      }
     
      Root = new RealDirectoryReference(Environment.ExpandEnvironmentVariables(connectionString));
      Root.Create();
    }

    public IDirectoryReference Root { get; }

    public ICDBlobClient CreateBlobClient() {
      return new BlobClientSynchronous(Root);
    }
  }
}
