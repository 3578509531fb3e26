/*
 * Describes a document attached to an item: its name, type, reference type, path and ShowOnSfi
 * flag, plus its catalog and item links.
 */
using System.Runtime.Serialization;

using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock
{
    public class Document : Entity
    {
        public const string FromCatalog = "#FromCatalog#";

        public string Name { get; set; }

        public DocumentType DocumentType { get; set; }

        public ReferenceType ReferenceType { get; set; }

        public string Path { get; set; }

        public bool ShowOnSfi { get; set; }

        /// <summary>
        /// IgnoreDataMember keeps CatalogId, Item and ItemInternalId out of data contract
        /// serialization, so in serialized form only ItemId links a document to its item.
        /// </summary>
        [IgnoreDataMember]
        public string CatalogId { get; set; }

        public string ItemId { get; set; }

        [IgnoreDataMember]
        public Item Item { get; set; }

        [IgnoreDataMember]
        public int ItemInternalId { get; set; }

        public override string ToString()
        {
            return $"Document(name={this.Name}, Type={this.DocumentType}, ItemId={this.ItemId})";
        }
    }
}
