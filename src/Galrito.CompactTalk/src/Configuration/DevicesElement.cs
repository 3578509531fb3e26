/*
 * Object model for the devices configuration. A DevicesSection holds partitions, each partition
 * holds bus drivers and elevators, an elevator holds a driver, properties and accessories, and an
 * accessory adds sequence steps. Members carry XmlSerializer attributes that map them to XML
 * attributes and to wrapped element lists, plus DataContract attributes so the same objects also
 * travel through a DataContractSerializer. Driver, bus-driver, elevator, accessory and auxiliary
 * entries keep extra settings as lists of PropertyElement name/value pairs.
 */
using System;

using System.Collections.Generic;




namespace Galrito.CompactTalk.Configuration

{
    /// <summary>
    /// One name/value pair held as XML attributes. Either stays null when its attribute is missing,
    /// and duplicate names in a list are kept as separate entries.
    /// </summary>
    [System.Runtime.Serialization.DataContract(Namespace = "http://compacttalk.example/CompactTalk")]
    public class PropertyElement
    {
        [System.Xml.Serialization.XmlAttribute("name"), System.Runtime.Serialization.DataMember()]
        public string Name { get; set; }

        [System.Xml.Serialization.XmlAttribute("value"), System.Runtime.Serialization.DataMember()]
        public string Value { get; set; }
    }
       
    [System.Runtime.Serialization.DataContract(Namespace = "http://compacttalk.example/CompactTalk")]
    public class DriverElement
    {
        [System.Xml.Serialization.XmlAttribute("module"), System.Runtime.Serialization.DataMember()]
        public string Module { get; set; }

        [System.Xml.Serialization.XmlAttribute("type"), System.Runtime.Serialization.DataMember()]
        public string Type { get; set; }

        [System.Xml.Serialization.XmlAttribute("busDriver"), System.Runtime.Serialization.DataMember()]
        public string BusDriver { get; set; }
        
        /// <summary>
        /// A public field, not a property; both serializers handle public fields. XmlArray with
        /// XmlArrayItem yields a Properties element that wraps one Property element per entry.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItem("Property"), System.Runtime.Serialization.DataMember()]
        [System.Xml.Serialization.XmlArray("Properties")]		
        public List<PropertyElement> Properties = new List<PropertyElement>();
    }


    /// <summary>
    /// Same module, type and properties shape as DriverElement, plus an id. The BusDriver string on
    /// DriverElement is plain text; these classes enforce no link between the two.
    /// </summary>
    [System.Runtime.Serialization.DataContract(Namespace = "http://compacttalk.example/CompactTalk")]
    public class BusDriverElement
    {
        [System.Runtime.Serialization.DataMember()]
        [System.Xml.Serialization.XmlAttribute("id")]
        
        public string Id { get; set; }

        [System.Runtime.Serialization.DataMember()]
        [System.Xml.Serialization.XmlAttribute("module")]
        
        public string Module { get; set; }

        [System.Runtime.Serialization.DataMember()]
        [System.Xml.Serialization.XmlAttribute("type")]
        
        public string Type { get; set; }
        
        [System.Runtime.Serialization.DataMember()]
        [System.Xml.Serialization.XmlArrayItem("Property")]	
        [System.Xml.Serialization.XmlArray("Properties")]
        
        public List<PropertyElement> Properties = new List<PropertyElement>();
    }


    [System.Runtime.Serialization.DataContract(Namespace = "http://compacttalk.example/CompactTalk")]
    public class ElevatorElement
    {
        [System.Runtime.Serialization.DataMember()]
        [System.Xml.Serialization.XmlAttribute("id")]
        
        public string Id { get; set; }

        [System.Xml.Serialization.XmlAttribute("module"), System.Runtime.Serialization.DataMember()]
        public string Module { get; set; }

        [System.Runtime.Serialization.DataMember()]
        [System.Xml.Serialization.XmlAttribute("type")]
        
        public string Type { get; set; }

        /// <summary>
        /// Under XmlSerializer, missing bool and int attributes read as false and 0, so an elevator
        /// without master, compatibleId or numberOfOpenings gets those values.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("master"), System.Runtime.Serialization.DataMember()]
        public bool Master { get; set; }

        [System.Xml.Serialization.XmlAttribute("compatibleId"), System.Runtime.Serialization.DataMember()]
        public int CompatibleId { get; set; }

        [System.Xml.Serialization.XmlAttribute("numberOfOpenings"), System.Runtime.Serialization.DataMember()]
        public int NumberOfOpenings { get; set; }

        /// <summary>
        /// Driver is a single child element, not a list, and stays null when absent.
        /// </summary>
        [System.Xml.Serialization.XmlElement("Driver"), System.Runtime.Serialization.DataMember()]
        public DriverElement Driver { get; set; }

        [System.Xml.Serialization.XmlArrayItem("Property")]
        [System.Xml.Serialization.XmlArray("Properties")]
        [System.Runtime.Serialization.DataMember()]
        public List<PropertyElement> Properties = new List<PropertyElement>();

        /// <summary>
        /// Serialized as an Accessories element wrapping one Accessory element per entry. The field
        /// initializer gives an empty list under XmlSerializer, which runs constructors;
        /// DataContractSerializer does not, so a missing list is null there.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItem("Accessory")]
        [System.Xml.Serialization.XmlArray("Accessories")]
        [System.Runtime.Serialization.DataMember()]
        public List<AccessoryElement> Accessories = new List<AccessoryElement>();
    }

    /// <summary>
    /// Status, flank and action are kept as raw strings; nothing in this class parses or checks
    /// them.
    /// </summary>
    [System.Runtime.Serialization.DataContract(Namespace = "http://compacttalk.example/CompactTalk")]
    public class SequenceStepElement
    {
        [System.Xml.Serialization.XmlAttribute("status"), System.Runtime.Serialization.DataMember()]
        public string Status { get; set; }

        [System.Xml.Serialization.XmlAttribute("flank"), System.Runtime.Serialization.DataMember()]
        public string Flank { get; set; }

        [System.Xml.Serialization.XmlAttribute("action"), System.Runtime.Serialization.DataMember()]
        public string Action { get; set; }
    }

    [System.Runtime.Serialization.DataContract(Namespace = "http://compacttalk.example/CompactTalk")]
    public class AccessoryElement
    {
        [System.Runtime.Serialization.DataMember()]
        [System.Xml.Serialization.XmlAttribute("id")]
        
        public string Id { get; set; }

        /// <summary>
        /// Opening is an int attribute; an absent attribute reads as 0.
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        [System.Xml.Serialization.XmlAttribute("opening")]
        
        public int Opening { get; set; }

        [System.Xml.Serialization.XmlAttribute("module"), System.Runtime.Serialization.DataMember()]
        public string Module { get; set; }

        [System.Runtime.Serialization.DataMember()]
        [System.Xml.Serialization.XmlAttribute("type")]
        
        public string Type { get; set; }

        [System.Xml.Serialization.XmlElement("Driver"), System.Runtime.Serialization.DataMember()]
        public DriverElement Driver { get; set; }

        [System.Xml.Serialization.XmlArrayItem("Property")]
        [System.Xml.Serialization.XmlArray("Properties")]
        [System.Runtime.Serialization.DataMember()]
        public List<PropertyElement> Properties = new List<PropertyElement>();

        /// <summary>
        /// The wrapper element is named Sequences while each item is a Step, so the XML names
        /// differ from the member name, as in &lt;Sequences&gt;&lt;Step status=... flank=...
        /// action=.../&gt;&lt;/Sequences&gt;.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItem("Step")]
        [System.Xml.Serialization.XmlArray("Sequences")]
        [System.Runtime.Serialization.DataMember()]
        public List<SequenceStepElement> SequenceSteps = new List<SequenceStepElement>();
    }

    /// <summary>
    /// Same id, module, type, driver and properties shape as an accessory, without an opening or
    /// sequence steps.
    /// </summary>
    [System.Runtime.Serialization.DataContract(Namespace = "http://compacttalk.example/CompactTalk")]
    public class AuxiliaryElement
    {
        [System.Runtime.Serialization.DataMember()]
        [System.Xml.Serialization.XmlAttribute("id")]
        
        public string Id { get; set; }

        [System.Xml.Serialization.XmlAttribute("module"), System.Runtime.Serialization.DataMember()]
        public string Module { get; set; }

        [System.Runtime.Serialization.DataMember()]
        [System.Xml.Serialization.XmlAttribute("type")]
        
        public string Type { get; set; }

        [System.Xml.Serialization.XmlElement("Driver"), System.Runtime.Serialization.DataMember()]
        public DriverElement Driver { get; set; }

        [System.Xml.Serialization.XmlArrayItem("Property")]
        [System.Xml.Serialization.XmlArray("Properties")]
        [System.Runtime.Serialization.DataMember()]
        public List<PropertyElement> Properties = new List<PropertyElement>();
    }

        

    [System.Runtime.Serialization.DataContract(Namespace = "http://compacttalk.example/CompactTalk")]
    public class PartitionElement
    {
        /// <summary>
        /// XmlSerializer runs this constructor before reading, so 1000 and 100 remain when the
        /// idlePollInterval or activePollInterval attribute is absent. DataContractSerializer does
        /// not run it, so these defaults do not apply there.
        /// </summary>
        public PartitionElement()
        {
            IdlePollInterval = 1000;
            ActivePollInterval = 100;
        }


        [System.Runtime.Serialization.DataMember()]
        [System.Xml.Serialization.XmlAttribute("id")]
        
        public string Id { get; set; }


        [System.Xml.Serialization.XmlAttribute("idlePollInterval"), System.Runtime.Serialization.DataMember()]
        public int IdlePollInterval { get; set; }

        [System.Xml.Serialization.XmlAttribute("activePollInterval"), System.Runtime.Serialization.DataMember()]
        public int ActivePollInterval { get; set; }
		
		
        [System.Runtime.Serialization.DataMember()]
        [System.Xml.Serialization.XmlArrayItem("BusDriver")]	
        [System.Xml.Serialization.XmlArray("BusDrivers")]
        
		public List<BusDriverElement> BusDrivers = new List<BusDriverElement>();
				
        /// <summary>
        /// Has XmlArrayItem but no XmlArray, so the wrapper element takes the field name,
        /// Elevators, with one Elevator element per entry.
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        [System.Xml.Serialization.XmlArrayItem("Elevator")]
 
		public List<ElevatorElement> Elevators = new List<ElevatorElement>();

    }
    

    [System.Runtime.Serialization.DataContract(Namespace = "http://compacttalk.example/CompactTalk")]
    public class DevicesSection
    {
        
        /// <summary>
        /// XmlElement on a list makes each partition a repeated Partition child directly under the
        /// section, with no wrapper element; zero partitions give an empty list.
        /// </summary>
        [System.Xml.Serialization.XmlElement("Partition"), System.Runtime.Serialization.DataMember()]
		public List<PartitionElement> Partitions = new List<PartitionElement>();
    }    
        
   
}
