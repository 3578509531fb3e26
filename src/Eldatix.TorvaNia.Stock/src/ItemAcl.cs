/*
 * Access-control entry for one item; EntityId returns ItemId for the Acl base.
 */
using Eldatix.TorvaNia.Domain.Model.AccessControl;

namespace Eldatix.TorvaNia.Stock
{
	public class ItemAcl : Acl
	{
		public string ItemId { get; set; }
		public int InternalItemId { get; set; }
		public virtual Item Item { get; set; }
		public override string EntityId => ItemId;
	}
}
