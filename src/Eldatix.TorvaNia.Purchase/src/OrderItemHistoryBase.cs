using Eldatix.TorvaNia.Domain.Model;
using System;
using System.Runtime.Serialization;

namespace Eldatix.TorvaNia.Purchase
{
	/// <summary>
	/// Base for history entries of an order line. The line is linked only by its string Id and
	/// InternalId, and each subclass adds the navigation property. Quantity and both dates may be
	/// null on an entry.
	/// </summary>
	public abstract class OrderItemHistoryBase : Entity
	{
		#region Reference

		/// <summary>
		/// Id of order item. Not an actual reference
		/// </summary>
		public string OrderItemId { get; set; }

		/// <summary>
		/// InternalId of the Order Item that the entry relates to. Not an actual reference. Not exposed to the UI.
		/// </summary>
		[IgnoreDataMember]
		public int OrderItemInternalId { get; set; }

		#endregion

		/// <summary>
		/// The entry type
		/// </summary>
		public OrderItemHistoryType Type { get; set; }

		/// <summary>
		/// Ordered quantity
		/// </summary>
		public int? Quantity { get; set; }

		/// <summary>
		/// The entry date
		/// </summary>
		public DateTimeOffset Date { get; set; }

		/// <summary>
		/// Expected date
		/// </summary>
		public DateTimeOffset? ExpectedDate { get; set; }

		/// <summary>
		/// Change reason
		/// </summary>
		public ExpectedDateChangeReason? ChangeReason { get; set; }
	}
}
