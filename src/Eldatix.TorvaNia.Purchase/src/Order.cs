using System;
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Purchase
{
	/// <summary>
	/// Purchase or service order. The line collection is not created here and stays null until
	/// assigned or loaded.
	/// </summary>
	public class Order : Entity
	{
		/// <summary>
		/// The user facing id of the order
		/// </summary>
		public string OrderId { get; set; }

		/// <summary>
		/// Status of the order
		/// </summary>
		public OrderStatus Status { get; set; }

		/// <summary>
		/// Kind of the order
		/// </summary>
		public OrderType Type { get; set; }

		/// <summary>
		/// Date the order was created
		/// </summary>
		public DateTimeOffset? OrderCreatedDate { get; set; }

		/// <summary>
		/// The ID of the stock the order is for
		/// </summary>
		public string StockId { get; set; }

		/// <summary>
		/// Name of the stock the order is for
		/// </summary>
		public string StockName { get; set; }

		/// <summary>
		/// The ID of the device the order is for
		/// </summary>
		public string DeviceId { get; set; }

		/// <summary>
		/// Name of the device the order is for
		/// </summary>
		public string DeviceName { get; set; }

		/// <summary>
		/// The ID of the vendor the order is sent to
		/// </summary>
		public string VendorId { get; set; }

		/// <summary>
		/// Name of the vendor the order is sent to
		/// </summary>
		public string VendorName { get; set; }

		/// <summary>
		/// Reference of the order
		/// </summary>
		public string Reference { get; set; }

		/// <summary>
		/// Lines of a purchase order
		/// </summary>
		public virtual ICollection<PurchaseOrderItem> PurchaseOrderItems { get; set; }

		/// <summary>
		/// Lines of a service order
		/// </summary>
		public virtual ICollection<ServiceListItem> ServiceListItems { get; set; }

		/// <summary>
		/// Lines of a calibration order (service lines of the calibration type)
		/// </summary>
		public virtual ICollection<ServiceListItem> CalibrationListItems { get; set; }

		/// <summary>
		/// Results of sending the order to its targets
		/// </summary>
		public virtual ICollection<OrderSendStatus> SendStatuses { get; set; }
	}
}
