using System;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Purchase
{
	/// <summary>
	/// A change of an order, stamped with the time it was made.
	/// </summary>
	public class OrderHistory : Entity
	{
		/// <summary>
		/// The changed order
		/// </summary>
		public virtual Order Order { get; set; }

		/// <summary>
		/// Time of the change
		/// </summary>
		public DateTimeOffset TimeStamp { get; set; }
	}
}
