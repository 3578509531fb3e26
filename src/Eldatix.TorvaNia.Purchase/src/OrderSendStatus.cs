using Eldatix.TorvaNia.Purchase;
using System.Runtime.Serialization;

namespace Eldatix.TorvaNia.Purchase
{
	/// <summary>
	/// Send status of one order. OrderInternalId is left out of serialization, so clients identify
	/// the order only by OrderId.
	/// </summary>
	public class OrderSendStatus : SendStatus
	{
		/// <summary>
		/// The Id of the order
		/// </summary>
		/// <remarks>Not an actual reference</remarks>
		public string OrderId { get; set; }

		/// <summary>
		/// The InternalId of the order. Not exposed to the UI.
		/// </summary>
		[IgnoreDataMember]
		public int OrderInternalId { get; set; }

		/// <summary>
		/// The Order
		/// </summary>
		public virtual Order Order { get; set; }
	}
}
