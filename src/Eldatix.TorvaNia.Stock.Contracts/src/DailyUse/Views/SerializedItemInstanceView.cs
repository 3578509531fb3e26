/*
 * Detailed view of one serialized instance with status, due and service dates, usage counters, its
 * item and stock location, comments and lot number. Authorization uses ItemId with the Item type,
 * not the loaded Item object.
 */
using System;
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class SerializedItemInstanceView : IAuthorizedViewEntity
    {
        public string Id { get; set; }

        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
        {
            yield return new AuthorizedViewInfo(ItemId, typeof(Item));
        }

        public int? Version { get; set; }
        public string SerialNumber { get; set; }
        public SerializedInstanceStatus? InstanceStatus { get; set; }
        public DateTimeOffset? DueDate { get; set; }

        public DateTimeOffset? AutoScrapDate { get; set; }

        public DateTimeOffset? TargetServiceDate { get; set; }
        public DateTimeOffset? LastService { get; set; }
        public DateTimeOffset? LastPick { get; set; }
        public DateTimeOffset? TimeFirstUse { get; set; }
        public int? NumberOfTimesUsed { get; set; }
        public long? PickedSeconds { get; set; }
        public int? ToolLifeConsumed { get; set; }

        /// <summary>
        /// The class holds both the identifier and the loaded Item, and nothing here ties ItemId to
        /// Item; StockLocationId and Location are likewise independent.
        /// </summary>
        public string ItemId { get; set; }
        public Item Item { get; set; }
        public string StockLocationId { get; set; }
        public StockLocationView Location { get; set; }
        public DateTimeOffset? CreatedOn { get; set; }
        public IEnumerable<SerializedItemInstanceCommentView> Comments { get; set; }
        public string LotNumber { get; set; }
    }
}
