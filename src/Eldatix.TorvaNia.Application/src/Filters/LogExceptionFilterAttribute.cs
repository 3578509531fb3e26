/*
 * Logs every unhandled action exception, sends it to Application Insights, and replaces the
 * response with a 400. The body names the error only when the message exactly matches an
 * ExceptionMessages enum name. Concurrency conflicts are logged with their description. Canceled
 * operations are left out of the failure log but still tracked in Application Insights.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http.Filters;
using Eldatix.TorvaNia.Application.Insights;
using Eldatix.TorvaNia.Domain.Services.EventSource;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Domain.Services.RateLimiting;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Application.Extensions;

namespace Eldatix.TorvaNia.Application.Filters
{
    public class LogExceptionFilterAttribute : ExceptionFilterAttribute
    {
        private readonly IFailureEventSource _log;
        /// <summary>
        /// The body used for any exception whose message is not an ExceptionMessages name.
        /// </summary>
        private const string DefaultExceptionMessage = "NotSpecificException";

        public LogExceptionFilterAttribute(IFailureEventSource log)
        {
            _log = log;
        }

        public override void OnException(HttpActionExecutedContext actionExecutedContext)
        {
            LogException(actionExecutedContext.Exception);
            ApplicationInsightsTelemetry.TrackException(actionExecutedContext.Exception);

            // Every exception maps to 400, whatever its type.
            actionExecutedContext.Response = new HttpResponseMessage(HttpStatusCode.BadRequest)
            {
                Content = new StringContent(GetResponseContent(actionExecutedContext.Exception.Message)),
            };

            base.OnException(actionExecutedContext);
        }

        private static string GetResponseContent(string exceptionMessage)
        {
            // An exact, case-sensitive match against the enum member names, so any other exception
            // text never reaches the client.
            var validExceptionMessage = Enum.GetNames(typeof(ExceptionMessages))
                .FirstOrDefault(n => n == exceptionMessage);
            return validExceptionMessage ?? DefaultExceptionMessage;
        }

        private void LogException(Exception exception)
        {
            // A concurrency conflict is logged through ConcurrencyConflict instead of Failure.
            var dbUpdateException = exception.AsDbUpdateConcurrencyException();
            if (dbUpdateException != null)
            {
                _log.ConcurrencyConflict(dbUpdateException.GetDescription());
            }
            else if (!exception.IsOperationCanceledException())
            {
                _log.Failure(exception);
            }
        }
    }
}
