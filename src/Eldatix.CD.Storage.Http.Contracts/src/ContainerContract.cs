/*
 * Serializes a container as a Container element holding its Name.
 */
namespace Eldatix.CD.Storage
{
    using System.Xml.Serialization;

    [XmlRoot("Container")]
    public sealed class ContainerContract
    {
        [XmlElement]
        public string Name { get; set; }
    }
}
