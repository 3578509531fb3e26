using System;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Filters;
using Eldatix.CD.Storage;

namespace Eldatix.AP.RESTServer.Infrastructure.Filters
{
    /// <summary>
    /// Writes every unhandled controller exception to the given log. A CDStorageException is
    /// answered with its own HTTP status, its error code as Code and its message as Message; any
    /// other exception is left to Web API (500).
    /// </summary>
    public class ExceptionFilter : ExceptionFilterAttribute
    {
        private readonly Action<string> _log;

        public ExceptionFilter(Action<string> log)
        {
            if (log == null) throw new ArgumentNullException(nameof(log));

            _log = log;
        }

        public override void OnException(HttpActionExecutedContext actionExecutedContext)
        {
            var request = actionExecutedContext.Request;
            var exception = actionExecutedContext.Exception;

            _log($"{request?.Method} {request?.RequestUri}: {exception}");

            var storageException = exception as CDStorageException;
            if (storageException != null && request != null)
            {
                var error = new HttpError(storageException.Message) { { "Code", storageException.ErrorCode } };
                actionExecutedContext.Response = request.CreateErrorResponse(storageException.HttpStatusCode, error);
            }
        }
    }
}
