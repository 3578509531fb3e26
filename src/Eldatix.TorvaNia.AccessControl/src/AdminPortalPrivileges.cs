/*
 * Extends Privileges with three admin portal flags: enabling privilege override, reaching access
 * control, and setting up support access.
 */
using Eldatix.TorvaNia.Domain.Model.AccessControl;

namespace Eldatix.TorvaNia.AccessControl
{
	public class AdminPortalPrivileges : Privileges
	{
		public bool CanEnablePrivilegesOverride { get; set; }

		public bool CanAccessAccessControl { get; set; }

		public bool CanSetupSupportAccess { get; set; }
	}
}
