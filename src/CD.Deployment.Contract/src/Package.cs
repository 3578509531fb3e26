/*
 * Identifies a package by id and version, mapped to XML, with equality that compares the parsed
 * Version instead of the raw string. Both value constructors end up storing the version in
 * VersionString.
 */
using System;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Eldatix.CD.Deployment.Contract
{
    [XmlRoot("Package")]
    [DebuggerDisplay("{this.GetType().Name}: {IdWithVersion}")]
    public class Package
    {
        public Package()
        {
        }

        /// <summary>
        /// A null Version leaves VersionString null, so Version later returns null as well.
        /// </summary>
        public Package(string id, Version version) : this(id, version?.ToString())
        {
        }

        public Package(string id, string versionString)
        {
            this.Id = id;
            this.VersionString = versionString;
        }

        [XmlElement("Id")]
        public string Id { get; set; }

        [XmlElement("Version")]
        public string VersionString { get; set; }

        public string IdWithVersion => $"{this.Id}.{this.Version}";

        public Version Version
        {
            get
            {
                return !string.IsNullOrEmpty(this.VersionString)
                    ? Version.Parse(this.VersionString)
                    : null;
            }
        }

        /// <summary>
        /// Comparing parsed versions makes "01.2" equal "1.2", while "1.2" and "1.2.0" differ
        /// because an absent build component is not 0; a malformed VersionString makes this throw.
        /// </summary>
        protected bool Equals(Package other) => string.Equals(this.Id, other.Id) && object.Equals(this.Version, other.Version);

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return this.Equals((Package) obj);
        }

        /// <summary>
        /// Hashes the parsed Version, so strings that Equals treats as equal also get equal hashes.
        /// </summary>
        public override int GetHashCode() => ((this.Id?.GetHashCode() ?? 0) * 397) ^ (this.Version?.GetHashCode() ?? 0);
    }
}
