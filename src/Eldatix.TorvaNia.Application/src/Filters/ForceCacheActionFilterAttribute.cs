/*
 * Action filter that, after an action runs, replaces any Cache-Control header on its response with
 * one allowing public caching for two hours.
 */
using System;
using System.Net.Http.Headers;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace Eldatix.TorvaNia.Application.Filters
{
    public class ForceCacheActionFilterAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            // A null response is left alone and only the base handler runs.
            if (actionExecutedContext.Response != null)
            {
                actionExecutedContext.Response?.Headers.Remove("Cache-Control");
                actionExecutedContext.Response.Headers.CacheControl = new CacheControlHeaderValue { Public = true, MaxAge = TimeSpan.FromHours(2)};
            }

            base.OnActionExecuted(actionExecutedContext);
        }
    }
}
