/*
 * Authorization requirement that also acts as its own handler. It succeeds only for authenticated
 * users; otherwise it leaves the requirement unmet and sets status 401 on the response when an
 * HttpContext can be found.
 */
using Microsoft.AspNetCore.Authorization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace Eldatix.TorvaNia.Core
{
    public class AjaxRequirement : AuthorizationHandler<AjaxRequirement>, IAuthorizationRequirement
    {
        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context,
                                                       AjaxRequirement requirement)
        {
            var isAuthenticated = context?.User?.Identity?.IsAuthenticated;
            // A null context, user or identity counts as unauthenticated.
            if (isAuthenticated != true)
            {
                // The Resource is either the HttpContext itself or an object exposing an HttpContext
                // member; otherwise no status is set.
                var resource = context?.Resource;
                var httpContext = resource as HttpContext
                    ?? resource?.GetType().GetProperty("HttpContext")?.GetValue(resource) as HttpContext;
                if (httpContext != null)
                {
                    httpContext.Response.StatusCode = 401;
                }
                return Task.CompletedTask;
            }
            // The context is non-null here because IsAuthenticated was true.
            context.Succeed(requirement);
            return Task.CompletedTask;
        }
    }  
}
