namespace Eldatix.CD.Storage
{
    using System.Xml.Serialization;
    /// <summary>
    /// Representation of a blob
    /// </summary>
    [XmlRoot("Blob")]
    public sealed class BlobContract
    {
        public string Name { get; set; }

        /// <summary>
        /// Written as a nested Properties element, and left out when null.
        /// </summary>
        public BlobPropertiesContract Properties { get; set; }
    }
}
