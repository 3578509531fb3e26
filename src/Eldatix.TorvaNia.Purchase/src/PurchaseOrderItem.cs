using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Purchase
{
	/// <summary>
	/// Concrete order line. The history and translation collections are not created here and stay
	/// null until assigned or loaded. CancelledQuantity, LineNumber and RequestedDeliveryDate are
	/// nullable and may stay unset.
	/// </summary>
	public class PurchaseOrderItem : OrderItemModelBase
	{
		/// <summary>
		/// Custom itemId set by supplier
		/// </summary>
		public string CustomItemId { get; set; }

		/// <summary>
		/// Specify quantity of unique items to order
		/// </summary>
		public int? CustomItemQuantity { get; set; }

		/// <summary>
		/// Specify price per piece for which unique items was ordered from supplier
		/// </summary>
		public decimal? CustomItemPricePerPiece { get; set; }

		/// <summary>
		/// Indicates that the vendor only delivered a subset of the ordered quantity
		/// </summary>
		public int? CancelledQuantity { get; set; }

		/// <summary>
		/// b2b specific: Send this to ERP
		/// (Not required in Mobile Stocker)
		/// </summary>
		public int? LineNumber { get; set; }

		/// <summary>
		/// b2b specific: Send this to ERP
		/// (Not required in Mobile Stocker)
		/// </summary>
		public DateTimeOffset? RequestedDeliveryDate { get; set; }
		/// <summary>
		/// Navigation property to Order
		/// </summary>
		public virtual Order Order { get; set; }

		/// <summary>
		/// Collection of PurchaseOrderItemHistories
		/// </summary>
		public virtual ICollection<PurchaseOrderItemHistory> PurchaseOrderItemHistories { get; set; }

		/// <summary>
		/// A collection of translation entries for language dependent string values that appear on an order line
		/// </summary>
		public virtual ICollection<OrderItemTranslation> Translations { get; set; }
	}
}
