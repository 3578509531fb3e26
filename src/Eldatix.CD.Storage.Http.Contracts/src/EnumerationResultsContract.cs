/*
 * Describes a listing response: XmlSerializer writes the endpoint and container name as attributes
 * of the root, and the container and blob lists as child elements.
 */
namespace Eldatix.CD.Storage
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// Reflect the format for an EnumerationResults response
    /// </summary>
    [XmlRoot("EnumerationResults")]
    public sealed class EnumerationResultsContract
    {
        [XmlAttribute]
        public string ServiceEndpoint { get; set; }

        [XmlAttribute]
        public string ContainerName { get; set; }

        public List<ContainerContract> Containers { get; set; }

        public List<BlobContract> Blobs { get; set; }

        public int? MaxResults { get; set; }

        /// <summary>
        /// XmlSerializer finds this method by its name pattern; a null MaxResults returns false, so
        /// no MaxResults element is written.
        /// </summary>
        public bool ShouldSerializeMaxResults()
        {
            return this.MaxResults.HasValue;
        }

        public string NextMarker { get; set; }
    }
}
