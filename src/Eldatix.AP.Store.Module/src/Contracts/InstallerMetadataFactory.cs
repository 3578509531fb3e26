using System;

namespace Eldatix.AP.Store.Module.Contracts
{
    public sealed class InstallerMetadataFactory
    {
        public static InstallerMetadataFactory Default { get; } = new InstallerMetadataFactory();

        public IInstallerMetadata Create(string fileName, string fileVersion, DateTimeOffset timestamp)
        {
            return new InstallerMetadata
            {
                FileName = fileName,
                FileVersion = fileVersion,
                Timestamp = timestamp
            };
        }
    }
}
