using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.AccessControl.DailyUse
{
	/// <summary>
	/// A key (card, RFID tag, fingerprint, ...) by which a user signs in at a device.
	/// </summary>
	public class DailyUseUserKey : DailyUseEntity, ISoftDeleteEntity, IRemovableType
	{
		public string Number { get; set; }

		public DailyUseUserKeyType Type { get; set; }

		public string UserId { get; set; }
	}
}
