/*
 * Holds one importer entry of the configuration as four string XML attributes, name, module, type
 * and configFile, also exposed as DataContract members. Any attribute left out of the XML reads as
 * null.
 */
using System;





namespace Galrito.CompactTalk.Configuration

{
    [System.Runtime.Serialization.DataContract(Namespace = "http://compacttalk.example/CompactTalk")]
    public class ImporterElement
    {
        [System.Xml.Serialization.XmlAttribute("name"), System.Runtime.Serialization.DataMember()]
        public string Name
        { get; set; }

        [System.Xml.Serialization.XmlAttribute("module"), System.Runtime.Serialization.DataMember()]
        public string Module
        { get; set; }

        [System.Xml.Serialization.XmlAttribute("type"), System.Runtime.Serialization.DataMember()]
        public string Type
        { get; set; }

        [System.Xml.Serialization.XmlAttribute("configFile"), System.Runtime.Serialization.DataMember()]
        public string ConfigFile
        { get; set; }
    }
}
