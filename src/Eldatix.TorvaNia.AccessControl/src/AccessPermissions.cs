/*
 * Holds one permission set's data access group, privilege group and product access group
 * assignments, and resolves a single privilege from them. GetPrivilege flattens the privilege
 * assignments of enabled groups and grants unless the one match lacks the Granted flag.
 */
using System.Collections.Generic;
using System.Linq;

using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.AccessControl
{
	public class AccessPermissions : Entity
	{
		public virtual ICollection<PermissionDataAccessGroupAssignment> DataAccessGroupAssignments { get; set; }
		public virtual ICollection<PermissionPrivilegeGroupAssignment> PrivilegeGroupAssignments { get; set; }

		public bool HasProductAccessGroupPermissionsOverriden { get; set; }
		public virtual ICollection<PermissionProductAccessGroupAssignment> ProductAccessGroupAssignments { get; set; }
	}

	public static class AccessPermissionsExtensions
	{
		/// <summary>
		/// Returns true when PrivilegeGroupAssignments is null or no enabled group lists the code;
		/// groups whose PrivilegeAssignments is null are skipped. SingleOrDefault throws if two
		/// enabled groups assign the same code.
		/// </summary>
		public static bool GetPrivilege(this AccessPermissions permissions, PrivilegeCode privilege)
		{
			var privilegeAssignment = permissions.PrivilegeGroupAssignments
				?.Where(a => a.IsEnabled && a.PrivilegeAssignments != null)
				.SelectMany(gr => gr.PrivilegeAssignments)
				.SingleOrDefault(assignment => assignment.Privilege.Code == privilege);

			return privilegeAssignment == null || privilegeAssignment.AccessRights.HasFlag(AccessRight.Granted);
		}
	}
}
