/*
 * Custom field value owned by one serialized item instance, referenced by integer internal id,
 * string id and navigation property, none of them marked IgnoreDataMember. ToString prints the
 * inherited Id and the instance's string id.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock
{
    public sealed class SerializedItemInstanceCustomFieldValue : CustomFieldValue
    {
        public int SerializedItemInstanceInternalId { get; set; }

        public string SerializedItemInstanceId { get; set; }

        public SerializedItemInstance SerializedItemInstance { get; set; }

        public override string ToString()
        {
            return $"SerializedItemInstanceCFValue(id={this.Id},instanceId={this.SerializedItemInstanceId})";
        }
    }
}
