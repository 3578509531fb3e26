/*
 * Records a document's Name and Path and links it to one serialized item instance in three ways: a
 * navigation property, a string id and an integer internal id. Only the string id survives
 * serialization, because the other two carry IgnoreDataMember.
 */
using System.Runtime.Serialization;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock
{
    public class SerializedItemDocument : Entity
    {
        public string Name { get; set; }

        public string Path { get; set; }

        [IgnoreDataMember]
        public virtual SerializedItemInstance SerializedItemInstance { get; set; }

        public string SerializedItemInstanceId { get; set; }

        [IgnoreDataMember]
        public int SerializedItemInstanceInternalId { get; set; }

        public override string ToString()
        {
            return
                $"{nameof(SerializedItemDocument)}(name={this.Name}, InstanceId={this.SerializedItemInstanceId})";
        }
    }
}
