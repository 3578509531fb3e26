/*
 * Abstract base for assignments inside an AccessPermissions set, with an IsEnabled switch;
 * GetPrivilege skips privilege group assignments that are disabled.
 */
using System.Runtime.Serialization;

using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.AccessControl
{
	public abstract class PermissionAssignment : Entity
	{
		[IgnoreDataMember]
		public int InternalAccessPermissionsId { get; set; }
		public string AccessPermissionsId { get; set; }
		public virtual AccessPermissions AccessPermissions { get; set; }
		public bool IsEnabled { get; set; }
	}
}
