/*
 * Runs the standard Web API authorization only when the module setting requireToken parses as
 * true; otherwise every caller is let through.
 */
using System;
using System.Web.Http;
using System.Web.Http.Controllers;
using Eldatix.CD.Module.Context;

namespace Eldatix.AP.Store.Module.Filters
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
	public class CustomAuthorizeAttribute : AuthorizeAttribute
	{
		public override void OnAuthorization(HttpActionContext actionContext)
		{
			var requireToken = CDModuleContext.Current?.Settings["requireToken"];
			// A missing context or setting allows the call; bool.Parse throws on a value such as
			// "yes".
			if (requireToken == null || !bool.Parse(requireToken))
			{
				return; // Allow anonymous calls
			}

			base.OnAuthorization(actionContext);
		}
	}
}
