/*
 * Empty XML root type mapped to a PrerequisiteManifest element; it declares no members.
 */
using System.Xml.Serialization;

namespace Eldatix.CD.Deployment.Contract.Prerequisite
{
    [XmlRoot("PrerequisiteManifest")]
    public class PrerequisiteManifest
    {
    }
}
