/*
 * Links an assembly item to one of its component items, with a quantity and a position. Each side
 * is held three ways: an internal integer key, a public string id and an Item reference.
 */
namespace Eldatix.TorvaNia.Stock
{
    using System.Runtime.Serialization;
    using Eldatix.TorvaNia.Domain.Model;

    /// <summary>
    /// Contains the relationship between items assembled of other items.
    /// </summary>
    public class AssemblyItemRelation : Entity
    {
        /// <summary>
        /// Internal keys are left out of data-contract serialization, so serialized output carries
        /// only the string ids.
        /// </summary>
        [IgnoreDataMember]
        public int InternalAssemblyId { get; set; }
        public string AssemblyId { get; set; }
        public virtual Item Assembly { get; set; }

        [IgnoreDataMember]
        public int InternalAssemblyItemId { get; set; }
        public string AssemblyItemId { get; set; }
        public virtual Item AssemblyItem { get; set; }

        public int Quantity { get; set; }
        public string Position { get; set; }

        public override string ToString()
        {
            return $"{nameof(AssemblyItemRelation)}(AssemblyId={this.AssemblyId}, AssemblyItemId={this.AssemblyItemId}, Qty/Position={this.Quantity}/{this.Position})";
        }
    }
}
