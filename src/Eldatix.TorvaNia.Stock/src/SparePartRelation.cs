/*
 * Links an item to one of its spare parts, both Item entities, with a Quantity and free-text
 * Positions. Each side has a serialized string id and an unserialized integer id.
 */
using System.Runtime.Serialization;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock
{
    public class SparePartRelation : Entity
    {
        public string ItemId { get; set; }

        public virtual Item Item { get; set; }

        [IgnoreDataMember]
        public int ItemInternalId { get; set; }

        public string SparePartId { get; set; }

        public virtual Item SparePart { get; set; }

        [IgnoreDataMember]
        public int SparePartInternalId { get; set; }

        public int Quantity { get; set; }

        public string Positions { get; set; }
    }
}
