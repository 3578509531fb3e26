/*
 * Adds "Cache-Control: no-cache" to each response after the action runs; when Response is null, as
 * after an unhandled exception, no header is added.
 */
using System.Web.Http.Filters;

namespace Eldatix.TorvaNia.Application.Filters
{
    public class NoCacheActionFilterAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            actionExecutedContext.Response?.Headers.Add("Cache-Control", "no-cache");

            base.OnActionExecuted(actionExecutedContext);
        }
    }
}
