/*
 * Sets the AccessRight flags for one privilege inside a privilege group assignment. GetPrivilege
 * tests AccessRights for Granted, so an assignment without that flag denies the privilege; both
 * internal keys are kept out of serialization.
 */
using System.Runtime.Serialization;

using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.AccessControl
{
	public class PrivilegeGroupPrivilegeAssignment : Entity
	{
		[IgnoreDataMember]
		public int InternalPrivilegeGroupAssignmentId { get; set; }
		public string PrivilegeGroupAssignmentId { get; set; }
		public PermissionPrivilegeGroupAssignment PrivilegeGroupAssignment { get; set; }

		[IgnoreDataMember]
		public int InternalPrivilegeId { get; set; }
		public string PrivilegeId { get; set; }
		public virtual Privilege Privilege { get; set; }
		public AccessRight AccessRights { get; set; }
	}
}
