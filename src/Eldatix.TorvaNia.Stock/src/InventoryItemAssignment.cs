/*
 * Records the counted result for one item-location assignment within an inventory: lot, reason and
 * real quantity. Serial numbers are stored as one delimited string.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Lookups;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Eldatix.TorvaNia.Stock
{
	public class InventoryItemAssignment : Entity
	{
		public const string SerialNumberSeparator = ";";

		public string ItemLocationAssignmentId { get; set; }
		public string InventoryId { get; set; }
		public virtual Inventory Inventory { get; set; }
		public string LotNumber { get; set; }
		public string Reason { get; set; }
		public int? RealQuantity { get; set; }

		
		[IgnoreDataMember]
		public string SerialNumber { get; set; }
		/// <summary>
		/// Exposes the stored string as a list. "A;;B" reads as A and B because empty parts are
		/// dropped, and setting null stores an empty string.
		/// </summary>
		public IEnumerable<string> SerialNumbers
		{
			get { return SerialNumber?.Split(new[] { SerialNumberSeparator }, System.StringSplitOptions.RemoveEmptyEntries) ?? new string[0]; }
			set { SerialNumber = string.Join(SerialNumberSeparator, value ?? new string[0]); }
		}

		public override string ToString()
		{
			return string.Format("InventoryItem({0}-{1})", ItemLocationAssignmentId, RealQuantity);
		}
	}
}
