namespace Eldatix.TorvaNia.Stock
{
    using Eldatix.TorvaNia.Domain.Model;

    /// <summary>
    /// Contains the optional items of the list type CustomField
    /// </summary>
    public class CustomFieldListItem : Entity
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
        /// Option name.
        /// </summary>
        public string Name { get; set; }

        public override string ToString()
        {
            // ToString shows the option Id and the owning field's public ID but not Name, so
            // options of the same field differ only by Id.
            return "CustomFieldListItem(id=" + Id + ",customFieldId=" + CustomFieldId + ")";
        }
    }
}
