/*
 * Data entity for one inventory count: who runs it, on which device, the item-location assignment
 * and expected quantity, and a link to its recorded item assignment.
 */
using System.Runtime.Serialization;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock
{
	public class Inventory : Entity
	{
		public string UserName { get; set; }
		public virtual Device Device { get; set; }
		[IgnoreDataMember]
		public int InternalDeviceId { get; set; }
		public string ItemLocationAssignmentId { get; set; }
		public int ExpectedQuantity { get; set; }
		public string TransactionId { get; set; }
		public InventoryType Type { get; set; }

		public virtual InventoryItemAssignment InventoryItemAssignment { get; set; }

	}
}
