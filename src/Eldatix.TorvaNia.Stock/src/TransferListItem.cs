using System;
using System.Runtime.Serialization;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock
{
    /// <summary>
    /// Line of a transfer list. The line without a Rule is the main line of its item; lines with a
    /// Rule come from device synchronization.
    /// </summary>
    public class TransferListItem : Entity, IAuthorizedEntity
    {
        public string TransferListId { get; set; }

        [IgnoreDataMember]
        public int TransferListInternalId { get; set; }

        public virtual TransferList TransferList { get; set; }

        public string ItemId { get; set; }

        public string SerialNumber { get; set; }

        public int RequestedQuantity { get; set; }

        public int? PickedQuantity { get; set; }

        public int? RestockedQuantity { get; set; }

        public int? CancelledQuantity { get; set; }

        public LocationAssignmentRule? Rule { get; set; }

        public DateTimeOffset? DateCreated { get; set; }

        public override string ToString()
        {
            return $"{nameof(TransferListItem)}({nameof(this.ItemId)}={this.ItemId},{nameof(this.SerialNumber)}={this.SerialNumber})";
        }
    }
}
