/*
 * Produces the SignalR user id for a request. An authenticated name is used as is if it already
 * holds a backslash, and is otherwise prefixed with the customer short name and a backslash.
 * Without a name, a key built from the customerId and deviceId query values is used.
 */
using System.Security.Principal;
using Microsoft.AspNet.SignalR;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Notifications
{
	public class CustomUserIdProvider: IUserIdProvider
	{
		public string GetUserId(IRequest request)
		{
			return CompleteUserName(request.User) ??
				NotificationConfiguration.GetKey(request.QueryString["customerId"], request.QueryString["deviceId"]);
		}

		private string CompleteUserName(IPrincipal user)
		{
			var name = user?.Identity.Name;
			if(string.IsNullOrWhiteSpace(name) || name.Contains(@"\"))
				return string.IsNullOrWhiteSpace(name) ? null : name;
			var shortName = user.GetCustomerShortName();
			return string.IsNullOrWhiteSpace(shortName) ? name : shortName + @"\" + name;
		}

	}
}
