/*
 * Root of a ModuleManifest XML document listing the resources a module declares; the list starts
 * empty, not null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Eldatix.CD.Deployment.Contract.Module
{
    [XmlRoot("ModuleManifest")]
    public class ModuleManifest
    {
        public ModuleManifest()
        {
            this.Resources = new List<Resource>();
        }

        [XmlArray("Resources")]
        public List<Resource> Resources { get; set; }
    }
}
