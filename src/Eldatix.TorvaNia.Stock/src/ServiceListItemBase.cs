/*
 * Abstract base for one service list line: its list and item, serial number, order code, and a
 * required TotalQuantity with picked, received, restocked and scrapped counts that stay null until
 * set. List and item are each held as a serialized string id plus an integer id marked
 * IgnoreDataMember.
 */
using System;
using System.Runtime.Serialization;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock
{
    public abstract class ServiceListItemBase : Entity
    {
        public string ServiceListId { get; set; }

        [IgnoreDataMember]
        public int ServiceListInternalId { get; set; }

        public string ItemId { get; set; }

        public virtual Item Item { get; set; }

        [IgnoreDataMember]
        public int ItemInternalId { get; set; }

        public string SerialNumber { get; set; }

        public string OrderCode { get; set; }

        public int TotalQuantity { get; set; }

        public int? PickedQuantity { get; set; }

        public int? ReceivedQuantity { get; set; }

        public int? RestockedQuantity { get; set; }

        public int? ScrappedQuantity { get; set; }

        public DateTimeOffset? ExpectedDate { get; set; }

        public string Note { get; set; }

        /// <summary>
        /// Uses nameof(ServiceListItem), so every subclass prints that name; item "I7" with serial
        /// "SN1" gives ServiceListItem(ItemId=I7,SerialNumber=SN1).
        /// </summary>
        public override string ToString()
        {
            return $"{nameof(ServiceListItem)}({nameof(this.ItemId)}={this.ItemId},{nameof(this.SerialNumber)}={this.SerialNumber})";
        }
    }
}
