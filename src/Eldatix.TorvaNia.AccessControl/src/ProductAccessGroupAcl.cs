/*
 * ACL entry bound to one product access group; EntityId returns ProductAccessGroupId, so the base
 * Acl sees the group's string id.
 */
using Eldatix.TorvaNia.Domain.Model.AccessControl;

namespace Eldatix.TorvaNia.AccessControl
{
	public class ProductAccessGroupAcl : Acl
	{
		public string ProductAccessGroupId { get; set; }
		public int InternalProductAccessGroupId { get; set; }
		public virtual ProductAccessGroup ProductAccessGroup { get; set; }
		public override string EntityId => ProductAccessGroupId;
	}
}
