using Microsoft.AspNetCore.Mvc.Filters;

namespace Eldatix.TorvaNia.Core.Attributes;

/// <summary>
/// Marks an action's response as not to be cached by the browser or any proxy.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public sealed class NoCacheAttribute : ActionFilterAttribute
{
    public override void OnResultExecuting(ResultExecutingContext context)
    {
        var headers = context.HttpContext.Response.Headers;
        headers.CacheControl = "no-cache, no-store, must-revalidate";
        headers.Pragma = "no-cache";
        headers.Expires = "-1";

        base.OnResultExecuting(context);
    }
}
