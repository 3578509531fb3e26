/*
 * Describes one resource a module declares, mapped to XML, with value equality over all five
 * fields so instances can be compared or used as dictionary keys and set members.
 */
using System.Diagnostics;
using System.Xml.Serialization;

namespace Eldatix.CD.Deployment.Contract.Module
{
    [XmlRoot("Resource")]
    [DebuggerDisplay("{this.GetType().Name}: {ResourceType} - {Alias} ({Name})")]
    public class Resource
    {
        [XmlElement("ResourceType")]
        public string ResourceType { get; set; }

        [XmlElement("Alias")]
        public string Alias { get; set; }

        [XmlElement("Name")]
        public string Name { get; set; }

        [XmlElement("ConnectionString")]
        public string ConnectionString { get; set; }

        [XmlElement("IsManaged")]
        public bool IsManaged { get; set; }

        /// <summary>
        /// String fields compare ordinally and case-sensitively; two nulls count as equal.
        /// </summary>
        protected bool Equals(Resource other) => string.Equals(this.ResourceType, other.ResourceType) && string.Equals(this.Alias, other.Alias) && string.Equals(this.Name, other.Name) && string.Equals(this.ConnectionString, other.ConnectionString) && this.IsManaged == other.IsManaged;

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires an exact type match, so a derived instance never equals a base Resource
            // even with the same field values.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return this.Equals((Resource) obj);
        }

        /// <summary>
        /// Folds the field hashes by multiplying the running value by 397 and XORing the next one,
        /// with null strings contributing 0, covering the same fields Equals compares.
        /// </summary>
        public override int GetHashCode() => (((((this.ResourceType?.GetHashCode() ?? 0) * 397) ^ (this.Alias?.GetHashCode() ?? 0)) * 397 ^ (this.Name?.GetHashCode() ?? 0)) * 397 ^ (this.ConnectionString?.GetHashCode() ?? 0)) * 397 ^ this.IsManaged.GetHashCode();
    }
}
