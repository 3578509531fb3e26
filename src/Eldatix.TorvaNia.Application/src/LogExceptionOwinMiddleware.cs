/*
 * OWIN middleware that reports exceptions from the downstream pipeline to the failure event source
 * when IsTrackeableException accepts them. It then rethrows them so outer handlers still see them,
 * and lets all other exceptions pass through unlogged.
 */
using Microsoft.Owin;
using Eldatix.TorvaNia.Domain.Services.EventSource;
using Eldatix.TorvaNia.Infrastructure.Application.Extensions;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Application
{
    public class LogExceptionOwinMiddleware : Microsoft.Owin.OwinMiddleware
    {
        private readonly IFailureEventSource _eventSource;
        public LogExceptionOwinMiddleware(OwinMiddleware next, IFailureEventSource eventSource) : base(next)
        {
            _eventSource = eventSource;
        }
        
        public override async Task Invoke(IOwinContext context)
        {
            try
            {
                await Next?.Invoke(context);
            }
            catch (System.Exception e) when (e.IsTrackeableException())
            {
                _eventSource?.Failure(e);
                // A bare throw keeps the original stack trace.
                throw;
            }
        }
    }
}
