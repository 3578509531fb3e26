/*
 * Describes a stock: name, type, description, address, three free-text custom fields and typed
 * custom field values, plus its devices and access control list. A stock can point to another
 * Stock through CentralId and CentralStock, and to a cost allocation set by string id and
 * navigation. The matching integer ids are IgnoreDataMember helpers.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock
{
    public class Stock : Entity,
        IAuthorizedEntity<StockAcl>
    {
        public string Name { get; set; }

        public StockType Type { get; set; }

        /// <summary>
        /// Reference to another stock in eg. TorvaNia central.
        /// </summary>
        public string CentralId { get; set; }

        // internal help property to recreate from Central
        [IgnoreDataMember]
        public int? CentralStockInternalId { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Self-reference to another Stock; CentralId is the serialized side of this link.
        /// </summary>
        public virtual Stock CentralStock { get; set; }

        public virtual ICollection<Device> Devices { get; set; }

        public virtual ICollection<StockCustomFieldValue> CustomFieldValues { get; set; }

        /// <summary>
        /// Each entry's EntityId returns its StockId, which ties it back to this stock.
        /// </summary>
        public virtual ICollection<StockAcl> Acl { get; set; }

        public string CustomField1 { get; set; }

        public string CustomField2 { get; set; }

        public string CustomField3 { get; set; }

        public string Street { get; set; }

        public string StreetNumber { get; set; }

        public string PostalCode { get; set; }

        public string City { get; set; }

        public string CountryCode { get; set; }

        public string RegionCode { get; set; }

        // internal help property to recreate from Central
        [IgnoreDataMember]
        public int? CostAllocationSetInternalId { get; set; }

        public string CostAllocationSetId { get; set; }

        public CostAllocationSet CostAllocationSet { get; set; }

        public override string ToString()
        {
            return $"{nameof(Stock)}(id={this.Id},name={this.Name})";
        }
    }
}
