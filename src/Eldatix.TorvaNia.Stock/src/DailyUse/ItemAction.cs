/*
 * Stored line of an item action list. It belongs to one ItemActionList through a required public
 * list id, an internal key and a List navigation, and records item, device, quantities, prices and
 * units.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.DailyUse {
    public class ItemAction : Entity {
        [Required]
        public string ItemActionListId { get; set; }
        /// <summary>
        /// Internal key of the owning list, kept out of serialized output, where only
        /// ItemActionListId appears.
        /// </summary>
        [IgnoreDataMember]
        public int ItemActionListInternalId { get; set; }
        public virtual ItemActionList List { get; set; }
        public string ItemId { get; set; }
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public string SerialNumber { get; set; }
        public int TotalQuantity { get; set; }
        /// <summary>
        /// These counts are nullable, unlike TotalQuantity, so that unknown can be told apart from
        /// zero.
        /// </summary>
        public int? AvailableQuantity { get; set; }
        public int? ReceivedQuantity { get; set; }
        public int? NotReceivedQuantity { get; set; }
        public int? RestockedQuantity { get; set; }
        public decimal? TotalPrice { get; set; }
        public decimal? PurchaseTotalPrice { get; set; }
        public decimal? PurchaseTotalGrossPrice { get; set; }
        public string LineReference { get; set; }
        public int? LineNumber { get; set; }
        public QuantityUnits Units { get; set; }
        public LocationAssignmentRule? Rule { get; set; }
        public DateTimeOffset? RequestedDeliveryDate { get; set; }
    }
}
