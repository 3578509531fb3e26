/*
 * Builds the file-system storage account, whose connection string is a directory path.
 */
namespace Eldatix.CD.Storage
{
    using System;
    using System.IO;
    using Blob;

    public sealed class CDStorageAccountFileSystem : ICDStorageAccount
    {
        public DirectoryInfo Root { get; }

        public CDStorageAccountFileSystem(string connectionString)
        {
            if (connectionString == null) throw new ArgumentNullException(nameof(connectionString));

            // Environment variables are expanded first, so "%TEMP%\cd" resolves to a folder under
            // the temp directory. The folder is created when missing.
            Root = new DirectoryInfo(Environment.ExpandEnvironmentVariables(connectionString));
            Root.Create();
        }

        public ICDBlobClient CreateBlobClient() => new CDBlobClientFileSystem(Root);
    }
}
