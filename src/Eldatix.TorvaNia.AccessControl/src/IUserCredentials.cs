namespace Eldatix.TorvaNia.AccessControl
{
	/// <summary>
	/// A user as the sign-in services hand it to their callers.
	/// </summary>
	public interface IUserCredentials
	{
	}
}
