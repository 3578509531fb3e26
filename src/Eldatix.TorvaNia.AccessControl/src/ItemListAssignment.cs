/*
 * Abstract link between a product access group and an item, shared by the include, exclude and
 * quantity restriction lists. The internal int key is kept out of data contract serialization, and
 * both string ids are required.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.AccessControl
{
	public abstract class ItemListAssignment : Entity, IClientDataAuthorizedEntity
	{
		[IgnoreDataMember]
		public int InternalProductAccessGroupId { get; set; }
		[Required]
		public string ProductAccessGroupId { get; set; }
		public ProductAccessGroup ProductAccessGroup { get; set; }
		[Required]
		public string ItemId { get; set; }

		public override string ToString()
		{
			return $"Assignment(PAG={ProductAccessGroupId},ItemId={ItemId})";
		}
	}
}
