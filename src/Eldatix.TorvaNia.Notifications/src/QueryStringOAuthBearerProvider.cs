/*
 * Lets bearer authentication take its token from a query-string value whose key is the
 * constructor's name argument. An empty or absent value leaves context.Token unchanged.
 */
using System.Threading.Tasks;
using Microsoft.Owin.Security.OAuth;

namespace Eldatix.TorvaNia.Notifications
{
	public class QueryStringOAuthBearerProvider: OAuthBearerAuthenticationProvider
	{
		private readonly string _name;

		public QueryStringOAuthBearerProvider(string name)
		{
			_name = name;
		}

		public override Task RequestToken(OAuthRequestTokenContext context)
		{
			var value = context.Request.Query.Get(_name);
			if(!string.IsNullOrEmpty(value))
				context.Token = value;
			return Task.FromResult<object>(null);
		}

	}
}
