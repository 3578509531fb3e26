/*
 * Places an item at a stock location with quantity, optional maximum, rule, lot number, and last
 * inventory and restock times. It implements IItemLocationAssignment and exposes authorization
 * info.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock
{
	public class ItemLocationAssignment : Entity, IAuthorizedViewEntity, IItemLocationAssignment
	{
		public int Quantity { get; set; }
		public int? MaxQuantity { get; set; }
		public LocationAssignmentRule Rule { get; set; }

		public string ItemId { get; set; }
		public virtual Item Item { get; set; }

		[IgnoreDataMember]
		public int ItemInternalId { get; set; }

		public string LocationId { get; set; }
		public virtual StockLocation Location { get; set; }
		[IgnoreDataMember]
		public int LocationInternalId { get; set; }
		public DateTimeOffset? LastInventory { get; set; }
		public DateTimeOffset? LastRestock { get; set; }
		/// <summary>
		/// Nullable, so an assignment can carry no change reason.
		/// </summary>
		public ChangeReason? ChangeReason { get; set; }
		public string LotNumber { get; set; }

		public override string ToString()
		{
			return "ItemLocationAssignment(LocationId=" + LocationId + ",ItemId=" + ItemId + ")";
		}

		/// <summary>
		/// Only the item is reported for view authorization; the location Id is not included,
		/// unlike ItemDeviceAssignment, which reports both.
		/// </summary>
		public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
		{
			var avi = new[]
			{
				new AuthorizedViewInfo(ItemId, typeof(Item))
			};
			return avi;
		}
	}
}
