/*
 * Named group of packages within an application manifest, with a flag marking it remote; the
 * package list starts empty so a missing Packages element leaves it non-null.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Eldatix.CD.Deployment.Contract
{
    [XmlRoot("Scope")]
    [DebuggerDisplay("{this.GetType().Name}: {Name}")]
    public class Scope
    {
        public Scope()
        {
            this.Packages = new List<Package>();
        }

        [XmlElement("Name")]
        public string Name { get; set; }

        [XmlElement("Remote")]
        public bool Remote { get; set; }

        [XmlArray("Packages")]
        public List<Package> Packages { get; set; }
    }
}
