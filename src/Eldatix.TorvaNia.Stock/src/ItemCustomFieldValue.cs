/*
 * Custom field value attached to one item by internal key, public ItemId and navigation.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock
{
	public class ItemCustomFieldValue : CustomFieldValue
	{
		public int ItemInternalId { get; set; }
		public string ItemId { get; set; }
		public virtual Item Item { get; set; }

		public override string ToString()
		{
			return "ItemCFValue(id=" + Id + ",itemId=" + ItemId + ")";
		}
	}
}
