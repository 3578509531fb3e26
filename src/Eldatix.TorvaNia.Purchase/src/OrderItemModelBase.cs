using Eldatix.TorvaNia.Domain.Model;
using System;
using System.Runtime.Serialization;

namespace Eldatix.TorvaNia.Purchase
{
	/// <summary>
	/// Shared base of order lines. The order's int InternalId is left out of serialization, so
	/// clients see only the string OrderId. TotalQuantity is not nullable and reads 0 until set,
	/// while the received, restocked and price fields stay null until given. The three custom
	/// fields are obsolete and are no longer filled from the item, so do not rely on their content.
	/// </summary>
	public abstract class OrderItemModelBase : Entity, IAuthorizedEntity
	{
		#region Properties - to give meaning to the order item (WHAT?)

		/// <summary>
		/// The ID of the order this item belongs to if any
		/// </summary>
		public string OrderId { get; set; }

		/// <summary>
		/// The InternalId of the order this item belongs to. Not exposed to the UI.
		/// </summary>
		[IgnoreDataMember]
		public int OrderInternalId { get; set; }

		/// <summary>
		/// The ID of the item
		/// </summary>
		public string ItemId { get; set; }

		/// <summary>
		/// The user defined id on the item
		/// </summary>
		public string ItemExternalId { get; set; }

		/// <summary>
		/// The name of the item
		/// </summary>
		public string ItemName { get; set; }

		/// <summary>
		/// The ID of the device from which the item was sourced
		/// </summary>
		public string DeviceId { get; set; }

		/// <summary>
		/// Name of device from which the item was source
		/// </summary>
		public string DeviceName { get; set; }

		/// <summary>
		/// An optional custom order code used by the ERP
		/// </summary>
		public string OrderCode { get; set; }

		/// <summary>
		/// Price pr piece.
		/// </summary>
		public decimal? PricePerPiece { get; set; }

		/// <summary>
		/// Total quantity
		/// </summary>
		public int TotalQuantity { get; set; }

		/// <summary>
		/// The total price of the order item
		/// </summary>
		public decimal? TotalPrice { get; set; }

		/// <summary>
		/// The Purchase Total Price of the order item
		/// </summary>
		public decimal? PurchaseTotalPrice { get; set; }

		/// <summary>
		/// The quantity of the order item that have been received
		/// </summary>
		public int? ReceivedQuantity { get; set; }

		/// <summary>
		/// The quantity of the order item that have been restocked
		/// </summary>
		public int? RestockedQuantity { get; set; }

		/// <summary>
		/// The expected date
		/// </summary>
		public DateTimeOffset? ExpectedDate { get; set; }

		/// <summary>
		/// The price per piece with tax applied
		/// </summary>
		public decimal? GrossPricePerPiece { get; set; }

		/// <summary>
		/// The purchase total price with tax applied
		/// </summary>
		public decimal? PurchaseTotalGrossPrice { get; set; }

		/// <summary>
		/// The lead time
		/// </summary>
		public int? LeadTime { get; set; }

		/// <summary>
		/// The ID of the manufacturer of the Item.
		/// This is used when sending orders containing the item to the vendor.
		/// If not set, the normal manufacturer will be used.
		/// </summary>
		public string ManufacturerId { get; set; }

		/// <summary>
		/// The ID of the manufacturers item of the item.
		/// This is used when sending orders containing the item to the vendor.
		/// If not set, the item id will be used.
		/// </summary>
		public string ManufacturerItemId { get; set; }

		/// <summary>
		/// Textual information regarding the source of the purchase
		/// </summary>
		public string Note { get; set; }

		/// <summary>
		/// Used to track how the order item came into being
		/// Application specific, could be script or something else.
		/// </summary>
		public string ScriptName { get; set; }

		/// <summary>
		/// Used to track how the order item came into being
		/// </summary>
		public string Rule { get; set; }

		/// <summary>
		/// Determines if item has value added services
		/// </summary>
		public bool? HasValueAddedServices { get; set; }

		/// <summary>
		/// The VAS details for this order item
		/// </summary>
		public ValueAddedServices ValueAddedServices { get; set; }

		/// <summary>
		/// The Units of Measure for this item
		/// </summary>
		public QuantityUnits Units { get; set; }

		/// <summary>
		/// User defined field on Order Item
		/// </summary>
		[Obsolete("Custom fields are no longer copied from Item. Access custom fields using Stock module client.")]
		public string CustomField1 { get; set; }

		/// <summary>
		/// User defined field on Order Item
		/// </summary>
		[Obsolete("Custom fields are no longer copied from Item. Access custom fields using Stock module client.")]
		public string CustomField2 { get; set; }

		/// <summary>
		/// User defined field on Order Item
		/// </summary>
		[Obsolete("Custom fields are no longer copied from Item. Access custom fields using Stock module client.")]
		public string CustomField3 { get; set; }

		/// <summary>
		/// Posting account
		/// The value can be modified per order using the scripts
		/// At time of creating from template, this value is copied from template if one was available.
		/// </summary>
		public string GLAccount { get; set; }

		/// <summary>
		/// A line reference for the ERP
		/// </summary>
		public string LineReference { get; set; }

		#endregion //Properties

		/// <summary>
		/// Only ItemId and OrderId appear. Concatenating null yields an empty string, so a fresh
		/// instance prints as "OrderItem(ItemId=,OrderId=)".
		/// </summary>
		public override string ToString()
		{
			return "OrderItem(ItemId=" + ItemId + ",OrderId=" + OrderId + ")";
		}
	}
}
