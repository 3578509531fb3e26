/*
 * Web API exception logger that sorts exceptions into request failures and general failures. Three
 * cases go to WebRequestFailure along with the customer, user and request path: streaming errors
 * after a successful response, IO errors whose message mentions mime, and IO errors wrapping an
 * HttpListenerException with error code 995. Every other exception goes to Failure unless it is a
 * database concurrency conflict, which is not logged at all.
 */
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Services.EventSource;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Security;
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.ExceptionHandling;

namespace Eldatix.TorvaNia.Application
{
    public class LogExceptionLogger : IExceptionLogger
    {
        private readonly IFailureEventSource _eventSource;
        public LogExceptionLogger(IFailureEventSource eventSource)
        {
            _eventSource = eventSource;
        }

        public Task LogAsync(ExceptionLoggerContext context, CancellationToken cancellationToken)
        {
            // The response was already successful and the catch block name contains
            // "streamcontent", so the failure happened while the body was being written.
            if (context?.ExceptionContext?.Response?.IsSuccessStatusCode == true && context?.CatchBlock?.Name?.ToLower().Contains("streamcontent") == true)
            {
                LogWebRequestFailure(context);
            }
            else if ((context.Exception as IOException)?.Message?.ToLower().Contains("mime") == true)
            {
                this.LogWebRequestFailure(context);
            }
            else if((context.Exception as IOException)?.InnerException is System.Net.HttpListenerException ex && ex.ErrorCode == 995)
            {
                this.LogWebRequestFailure(context);
            }
            else if(context.Exception?.IsDbUpdateConcurrencyException() != true)
            {
                _eventSource.Failure(context.Exception);
            }

            // All logging here is synchronous; the returned task is always already complete.
            return Task.CompletedTask;

        }

        private void LogWebRequestFailure(ExceptionLoggerContext context)
        {
            System.Threading.Thread.CurrentPrincipal.TryGetCustomerId(out int customerId);
            var user = System.Threading.Thread.CurrentPrincipal.GetUserName();
             // The path is null when the exception context has no request or URI.
             _eventSource.WebRequestFailure(customerId, user, context.ExceptionContext?.Request?.RequestUri?.PathAndQuery?.ToString(), context.Exception);
        }
    }
}
