/*
 * Holds a blob's properties for XML serialization, each element named by its XmlElement attribute
 * instead of by the property name.
 */
namespace Eldatix.CD.Storage
{
    using System.Text;
    using System.Xml.Serialization;

    /// <summary>
    /// BlobProperties as expected by the client
    /// </summary>
    [XmlRoot("BlobProperties")]
    public sealed class BlobPropertiesContract
    {
        /// <summary>
        /// With no XmlElement attribute, this is written as an element named Etag.
        /// </summary>
        public string Etag { get; set; }

        /// <summary>
        /// A string, so the value is written as given.
        /// </summary>
        [XmlElement("Content-ContentLength")]
        public string ContentLength { get; set; }

        [XmlElement("Content-type")]
        public string ContentType { get; set; }

        [XmlElement("Content-Encoding")]
        public string ContentEncoding { get; set; }

        [XmlElement("Content-Language")]
        public string ContentLanguage { get; set; }

        [XmlElement("Cache-Control")]
        public string CacheControl { get; set; }
    }
}
