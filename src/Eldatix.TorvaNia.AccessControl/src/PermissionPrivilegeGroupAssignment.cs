/*
 * Assigns a privilege group to a permission set and carries the per-privilege access rights;
 * GetPrivilege reads PrivilegeAssignments and skips the group when that collection is null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Eldatix.TorvaNia.AccessControl
{
	public class PermissionPrivilegeGroupAssignment : PermissionAssignment
	{
		[IgnoreDataMember]
		public int InternalPrivilegeGroupId { get; set; }
		public string PrivilegeGroupId { get; set; }
		public virtual PrivilegeGroup PrivilegeGroup { get; set; }
		public virtual ICollection<PrivilegeGroupPrivilegeAssignment> PrivilegeAssignments { get; set; }
	}
}
