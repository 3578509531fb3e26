/*
 * Builds customer group names as an extension on int. For example, 42.GetGroupName() returns
 * "Customer42", and negative ids keep their sign, as in "Customer-1".
 */
namespace Eldatix.TorvaNia.Notifications
{
	/// <summary>
	/// Provides methods to create names of the SignalR groups.
	/// </summary>
	public static class GroupsHelper
	{
		/// <summary>
		/// Creates a name of the group for a customer.
		/// </summary>
		/// <param name="customerId">Customer ID</param>
		/// <returns>Name of the group for the customer</returns>
		public static string GetGroupName(this int customerId)
		{
			return $"Customer{customerId}";
		}
	}
}
