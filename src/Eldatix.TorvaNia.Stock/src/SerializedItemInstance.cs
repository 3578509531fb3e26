/*
 * Models one physical unit of an item, identified by SerialNumber, with its status, service and
 * usage dates, usage counters, location, documents, comments and custom field values. Item and
 * StockLocation are each linked by a serialized string id, an integer internal id marked
 * IgnoreDataMember and a virtual navigation property. SerializedItemInstanceUpdateStatus is a
 * separate slim shape carrying only item id, serial number and new status.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock
{
    public class SerializedItemInstance : Entity
    {
        public string SerialNumber { get; set; }

        public SerializedInstanceStatus? InstanceStatus { get; set; }

        public DateTimeOffset? DueDate { get; set; }

        public DateTimeOffset? AutoScrapDate { get; set; }

        public DateTimeOffset? TargetServiceDate { get; set; }

        public DateTimeOffset? LastService { get; set; }

        [Obsolete("Usage of Calibration is obsolete.")]
        public DateTimeOffset? LastCalibration { get; set; }

        public DateTimeOffset? TimeFirstUse { get; set; }

        public DateTimeOffset? LastPick { get; set; }

        public int? NumberOfTimesUsed { get; set; }

        public long? PickedSeconds { get; set; }

        public int? ToolLifeConsumed { get; set; }

        /// <summary>
        /// Both flags stay settable for existing callers but raise compiler warnings, and their
        /// messages point to the status value instead.
        /// </summary>
        [Obsolete("Usage of IsLocked is obsolete. Check status for ForService value instead.")]
        public bool IsLocked { get; set; }

        [Obsolete("Usage of IsPickedForService is obsolete. Check status for InService value instead.")]
        public bool IsPickedForService { get; set; }

        public string ItemId { get; set; }

        public virtual Item Item { get; set; }

        [IgnoreDataMember]
        public int ItemInternalId { get; set; }

        public string StockLocationId { get; set; }

        public virtual StockLocation Location { get; set; }

        /// <summary>
        /// Nullable, unlike ItemInternalId, so an instance may be stored with no stock location.
        /// </summary>
        [IgnoreDataMember]
        public int? StockLocationInternalId { get; set; }

        public virtual ICollection<SerializedItemDocument> Documents { get; set; }

        public virtual ICollection<SerializedItemInstanceComment> Comments { get; set; }

        public virtual ICollection<SerializedItemInstanceCustomFieldValue> CustomFieldValues { get; set; }

        public string LotNumber { get; set; }

        /// <summary>
        /// Example: serial "SN1" with ItemId "I7" renders as SerializedItem(SN1,itemId=I7).
        /// </summary>
        public override string ToString()
        {
            return $"SerializedItem({this.SerialNumber},itemId={this.ItemId})";
        }
    }

    public class SerializedItemInstanceUpdateStatus
    {
        public string ItemId { get; set; }

        public string SerialNumber { get; set; }

        /// <summary>
        /// StringEnumConverter makes Json.NET write and read Status as the member name rather than
        /// its integer value.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))] public SerializedInstanceStatus Status { get; set; }
    }
}
