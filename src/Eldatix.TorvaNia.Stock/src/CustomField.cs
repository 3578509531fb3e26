using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.Stock
{
    /// <summary>
    /// Contains information about possible fields or vales of items.
    /// </summary>
    public class CustomField : Entity
    {
        /// <summary>
        /// The custom field name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The entity to which this custom field applies.
        /// </summary>
        public CustomFieldEntity Entity { get; set; }

        /// <summary>
        /// The type of the custom field.
        /// </summary>
        public CustomFieldType Type { get; set; }

        /// <summary>
        /// If the custom field is mandatory for adding or editing an item.
        /// </summary>
        public bool IsMandatory { get; set; }

        /// <summary>
        /// The items (in the case of the CustomFieldType option List)
        /// </summary>
        public virtual ICollection<CustomFieldListItem> ListItems { get; set; }

        /// <summary>
        /// The item values that are associated to this field.
        /// </summary>
        public virtual ICollection<ItemCustomFieldValue> ItemCustomFieldValues { get; set; }

        /// <summary>
        /// The stock values that are associated to this field.
        /// </summary>
        public virtual ICollection<StockCustomFieldValue> StockCustomFieldValues { get; set; }

        /// <summary>
        /// The SerializedItemInstance values that are associated to this field.
        /// </summary>
        public virtual ICollection<SerializedItemInstanceCustomFieldValue> SerializedItemInstanceCustomFieldValues { get; set; }

        /// <summary>
        /// ToString prints Id, Name and the Type member name, and reads none of the collections. An
        /// undefined Type value prints as its number.
        /// </summary>
        public override string ToString()
        {
            // A null Name prints as empty, with no exception.
            return $"{nameof(CustomField)}(id={Id},name={Name},type={Type})";
        }
    }
}
