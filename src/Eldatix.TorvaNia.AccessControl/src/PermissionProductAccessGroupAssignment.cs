/*
 * Join entity linking a product access group to a permission set, each side held by an internal
 * int key, a string id and a navigation property, with both internal keys excluded from
 * serialization. It derives from Entity, so unlike PermissionAssignment it has no IsEnabled flag.
 */
using System.Runtime.Serialization;

using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.AccessControl
{
	public class PermissionProductAccessGroupAssignment : Entity
	{
		[IgnoreDataMember]
		public int InternalProductAccessGroupId { get; set; }
		public string ProductAccessGroupId { get; set; }
		public virtual ProductAccessGroup ProductAccessGroup { get; set; }

		[IgnoreDataMember]
		public int InternalAccessPermissionsId { get; set; }
		public string AccessPermissionsId { get; set; }
		public virtual AccessPermissions AccessPermissions { get; set; }
	}
}
