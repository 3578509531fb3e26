/*
 * Gives access to an IDailyUseNotificationClient through Get, leaving creation to implementers.
 */
namespace Eldatix.TorvaNia.Notifications.Client.Contracts
{
	public interface IDailyUseNotificationClientProvider
	{
		IDailyUseNotificationClient Get();
	}
}
