namespace Eldatix.TorvaNia.AccessControl
{
	/// <summary>
	/// Why a device user may or may not sign in.
	/// </summary>
	public enum LoginStatus
	{
		Ok,
		UserNotFound,
		NonExistingUserEmailCombination,
		MissingUserPermissions,
		LicenceNotAccepted
	}
}
