using System;

namespace Eldatix.TorvaNia.AccessControl.DailyUse
{
	/// <summary>
	/// A one-time access could not be granted; the message is the resource key of the reason
	/// (for example "UserKeyNoMatchFound").
	/// </summary>
	public class OneTimeAccessException : Exception
	{
		public OneTimeAccessException(string message) : base(message)
		{
		}

		/// <summary>
		/// The resource key of the reason.
		/// </summary>
		public string MessageKey => Message;
	}
}
