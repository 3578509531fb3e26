using Microsoft.AspNetCore.Authorization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace Eldatix.TorvaNia.Core
{
    /// <summary>
    /// Serves as both the requirement and its handler.
    /// </summary>
    public class AjaxRequirement : AuthorizationHandler<AjaxRequirement>, IAuthorizationRequirement
    {
        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context,
                                                       AjaxRequirement requirement)
        {
            var isAuthenticated = context?.User?.Identity?.IsAuthenticated;
            // An unauthenticated request gets status 401, and the requirement is left unmet, so
            // authorization fails.
            if (isAuthenticated != true)
            {
                // Resolved at runtime. A null Resource, or one with no HttpContext member, throws
                // RuntimeBinderException.
                var httpContext = ((dynamic)context.Resource).HttpContext as HttpContext;
                if (httpContext != null)
                {
                    httpContext.Response.StatusCode = 401;
                }
                return Task.CompletedTask;
            }
            context.Succeed(requirement);
            return Task.CompletedTask;
        }
    }  
}
