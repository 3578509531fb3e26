namespace Eldatix.TorvaNia.AccessControl.DailyUse
{
	/// <summary>
	/// A login method offered at the device and whether the user has a key of it.
	/// </summary>
	public class UserKeyInfo
	{
		public DailyUseUserKeyType Type { get; set; }

		public bool IsActive { get; set; }
	}
}
