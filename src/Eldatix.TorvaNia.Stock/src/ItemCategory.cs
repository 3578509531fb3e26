/*
 * Hierarchical item category. Each node may have a parent through the ParentId and Parent pair,
 * plus child categories and the items filed under it.
 */
using Eldatix.TorvaNia.Domain.Model;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Eldatix.TorvaNia.Stock
{
	public class ItemCategory : Entity
	{
		public string Name { get; set; }

		[IgnoreDataMember]
		public int? ParentInternalId { get; set; }
		public string ParentId { get; set; }
		public virtual ItemCategory Parent { get; set; }
		public virtual ICollection<ItemCategory> Children { get; set; }
		public virtual ICollection<Item> Items { get; set; }

		public override string ToString()
		{
			return "ItemCategory(id=" + Id + ",name=" + Name + ")";
		}
	}
}
