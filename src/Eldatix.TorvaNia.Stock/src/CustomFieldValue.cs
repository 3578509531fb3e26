using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock
{
    /// <summary>
    /// Represents a generic custom field value
    /// </summary>
    public abstract class CustomFieldValue : Entity
    {
        /// <summary>
        /// CustomField internal primary key
        /// </summary>
        public int CustomFieldInternalId { get; set; }

        /// <summary>
        /// identifier of CustomField this value belong to
        /// </summary>
        public string CustomFieldId { get; set; }

        /// <summary>
        /// navigation property to associated CustomField
        /// </summary>
        public virtual CustomField CustomField { get; set; }

        /// <summary>
        /// value text
        /// </summary>
        public string Value { get; set; }
    }
}
