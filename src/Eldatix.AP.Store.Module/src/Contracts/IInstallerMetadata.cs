using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Eldatix.AP.Store.Module.Contracts
{
    /// <summary>
    /// Describes the installer held by the store: the name it was uploaded under, its file version and
    /// when the metadata was made. Stored and answered as JSON.
    /// </summary>
    [JsonConverter(typeof(InstallerMetadataConverter))]
    public interface IInstallerMetadata
    {
        string FileName { get; }

        string FileVersion { get; }

        DateTimeOffset Timestamp { get; }
    }

    internal sealed class InstallerMetadata : IInstallerMetadata
    {
        public string FileName { get; set; }

        public string FileVersion { get; set; }

        public DateTimeOffset Timestamp { get; set; }
    }

    /// <summary>
    /// Reads the interface as <see cref="InstallerMetadata"/>; writing uses the default contract.
    /// </summary>
    internal sealed class InstallerMetadataConverter : CustomCreationConverter<IInstallerMetadata>
    {
        public override IInstallerMetadata Create(Type objectType) => new InstallerMetadata();
    }
}
