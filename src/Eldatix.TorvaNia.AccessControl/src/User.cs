namespace Eldatix.TorvaNia.AccessControl
{
	/// <summary>
	/// A user of the administration access control; its privileges come from its access permissions.
	/// </summary>
	public class User : AccessPermissionsEntity
	{
		public string Email { get; set; }
	}
}
