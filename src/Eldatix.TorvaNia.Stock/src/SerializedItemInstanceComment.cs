/*
 * Comment attached to a serialized item instance. EntityInternalId is an integer key kept out of
 * serialization, and ToString reports the Text and EntityId inherited from Comment.
 */
using System.Runtime.Serialization;

using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock
{
    public class SerializedItemInstanceComment : Comment
    {
        [IgnoreDataMember]
        public int EntityInternalId { get; set; }

        public virtual SerializedItemInstance SerializedItemInstance { get; set; }

        public override string ToString()
        {
            return $"{nameof(SerializedItemInstanceComment)}({nameof(this.Text)}={this.Text}, Id={this.EntityId})";
        }
    }
}
