/*
 * Flat record of one serialized instance of an item, tracked by SerialNumber and ItemId, with its
 * status, stock location, lot, service and calibration dates, and usage counters.
 */
using System;
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.DailyUse {
    public class DailyUseSerializedItemInstance : DailyUseEntity, IAuthorizedViewEntity {
        public string SerialNumber { get; set; }
        public SerializedInstanceStatus? InstanceStatus { get; set; }
        /// <summary>
        /// Each date is a nullable DateTimeOffset, which keeps its UTC offset and also allows no
        /// value at all.
        /// </summary>
        public DateTimeOffset? DueDate { get; set; }
        public DateTimeOffset? AutoScrapDate { get; set; }
        public DateTimeOffset? TargetServiceDate { get; set; }
        public DateTimeOffset? LastService { get; set; }
        public DateTimeOffset? LastCalibration { get; set; }
        public DateTimeOffset? LastPick { get; set; }
        public DateTimeOffset? TimeFirstUse { get; set; }
        public int? NumberOfTimesUsed { get; set; }
        /// <summary>
        /// A whole count of seconds held in a long, so 90 minutes is stored as 5400.
        /// </summary>
        public long? PickedSeconds { get; set; }
        public int? ToolLifeConsumed { get; set; }
        [Obsolete("Usage of IsLocked is obsolete. Check status for ForService value instead.")]
        public bool IsLocked { get; set; }
        [Obsolete("Usage of IsPickedForService is obsolete. Check status for InService value instead.")]
        public bool IsPickedForService { get; set; }

        public string ItemId { get; set; }
        public string StockLocationId { get; set; }
        public string LotNumber { get; set; }

        /// <summary>
        /// Yields only the item id, so the stock location is not part of the reported view info.
        /// </summary>
        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo() {
            yield return new AuthorizedViewInfo(ItemId, typeof(Item));
        }

        public override string ToString() {
            return $"DailyUseSerializedItem({SerialNumber},itemId={ItemId})";
        }
    }
}
