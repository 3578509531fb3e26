/*
 * Assigns a data access group to a permission set, with an IsRestricted flag and the entity ids
 * attached through PermissionDataAccessGroupEntityAssignment rows.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Eldatix.TorvaNia.AccessControl
{
	public class PermissionDataAccessGroupAssignment : PermissionAssignment
	{
		[IgnoreDataMember]
		public int InternalAccessGroupId { get; set; }
		public string DataAccessGroupId { get; set; }
		public virtual DataAccessGroup DataAccessGroup { get; set; }
		public bool IsRestricted { get; set; }
		public virtual ICollection<PermissionDataAccessGroupEntityAssignment> DataAccessGroupEntityAssignments { get; set; }
	}
}
