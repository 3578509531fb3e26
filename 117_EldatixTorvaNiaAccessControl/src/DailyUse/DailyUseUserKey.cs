using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.AccessControl.DailyUse
{
	/// <summary>
	/// A key (card, RFID tag, fingerprint, ...) by which a user signs in at a device.
	/// </summary>
	public class DailyUseUserKey : Entity
	{
		public string Number { get; set; }

		public DailyUseUserKeyType Type { get; set; }

		public string UserId { get; set; }

		/// <summary>
		/// The version of the master user key this daily-use key was saved against (0 when none matched).
		/// </summary>
		public int? LinkedEntityVersion { get; set; }
	}
}
