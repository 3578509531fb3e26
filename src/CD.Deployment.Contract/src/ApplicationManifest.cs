/*
 * Describes an application as read from an Application XML document by XmlSerializer: identity,
 * display data, installer UI settings, target platform, minimum OS and the scopes that group its
 * packages. Version strings stay as serialized text and are parsed into Version objects only when
 * read, so the get-only derived properties are not written back to XML.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Eldatix.CD.Deployment.Contract
{
    [XmlRoot("Application")]
    [DebuggerDisplay("{this.GetType().Name}: {IdWithVersion}")]
    public class ApplicationManifest
    {
        public ApplicationManifest()
        {
            // Keeps Scopes non-null when the document has no Scopes element.
            this.Scopes = new List<Scope>();
        }

        [XmlElement("Id")]
        public string Id { get; set; }

        [XmlElement("Version")]
        public string VersionString { get; set; }

        /// <summary>
        /// With no version string this yields the id plus a trailing dot, e.g. "App."; with "1.2"
        /// it yields "App.1.2".
        /// </summary>
        public string IdWithVersion => $"{this.Id}.{this.Version}";

        public Version Version
        {
            get
            {
                // Parsed again on each access, so a malformed string makes Version.Parse throw
                // here and not during deserialization.
                return !string.IsNullOrEmpty(this.VersionString)
                    ? Version.Parse(this.VersionString)
                    : null;
            }
        }

        [XmlElement("Name")]
        public string Name { get; set; }

        [XmlElement("Icon")]
        public string Icon { get; set; }

        [XmlElement("Disclaimer")]
        public string Disclaimer { get; set; }

        [XmlElement("InstallerUiLibrary")]
        public string InstallerUiLibrary { get; set; }

        [XmlElement("AlwaysRequireInstallerUi")]
        public bool AlwaysRequireInstallerUi { get; set; }

        /// <summary>
        /// A missing Platform element leaves the enum default, Any.
        /// </summary>
        [XmlElement("Platform")]
        public Application.PlatformEnum Platform { get; set; }

        [XmlElement("MinRequiredOsVersion")]
        public string MinRequiredOsVersionString { get; set; }

        public Version MinRequiredOsVersion
        {
            get
            {
                return !string.IsNullOrEmpty(this.MinRequiredOsVersionString)
                    ? Version.Parse(this.MinRequiredOsVersionString)
                    : null;
            }
        }

        [XmlArray("Scopes")]
        public List<Scope> Scopes { get; set; }
    }
}
