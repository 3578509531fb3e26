// Stand-in for Microsoft.AspNet.WebApi.Owin (not the real library): hands each OWIN request to
// Web API's own HttpServer and writes its answer back.
namespace Owin
{
    using System;
    using System.Web.Http;
    using System.Web.Http.Owin;

    public static class WebApiAppBuilderExtensions
    {
        public static IAppBuilder UseWebApi(this IAppBuilder builder, HttpConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            return builder.UseWebApi(new HttpServer(configuration));
        }

        public static IAppBuilder UseWebApi(this IAppBuilder builder, HttpServer httpServer)
        {
            if (builder == null)
            {
                throw new ArgumentNullException(nameof(builder));
            }

            return builder.Use(typeof(HttpMessageHandlerAdapter), httpServer);
        }
    }
}

namespace System.Web.Http.Owin
{
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Security.Claims;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Web.Http.Controllers;
    using System.Web.Http.ExceptionHandling;
    using System.Web.Http.Hosting;
    using System.Web.Http.Routing;
    using Microsoft.Owin;

    public class HttpMessageHandlerAdapter : OwinMiddleware
    {
        private readonly HttpMessageInvoker _invoker;
        private readonly IncludeErrorDetailPolicy _errorDetailPolicy;

        public HttpMessageHandlerAdapter(OwinMiddleware next, HttpServer server)
            : base(next)
        {
            _invoker = new HttpMessageInvoker(server, false);
            _errorDetailPolicy = server.Configuration.IncludeErrorDetailPolicy;
        }

        /// <summary>
        /// Next is never called here, so a 404 for a request that no route matched ends the
        /// pipeline. Web API's own adapter hands such a request on to the next middleware instead.
        /// </summary>
        public override async Task Invoke(IOwinContext context)
        {
            var owinRequest = context.Request;
            var request = new HttpRequestMessage(new HttpMethod(owinRequest.Method), owinRequest.Uri);
            var hasBody = owinRequest.Body != null
                && (owinRequest.Headers.ContainsKey("Content-Length") || owinRequest.Headers.ContainsKey("Transfer-Encoding"));
            if (hasBody)
            {
                request.Content = new StreamContent(owinRequest.Body);
            }

            foreach (var header in owinRequest.Headers)
            {
                if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                {
                    request.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }

            request.Properties["MS_OwinContext"] = context;
            request.Properties["MS_OwinEnvironment"] = context.Environment;
            var isLocal = context.Get<bool>("server.IsLocal");
            request.Properties[HttpPropertyKeys.IsLocalKey] = new Lazy<bool>(() => isLocal);
            request.SetRequestContext(new HttpRequestContext
            {
                Principal = owinRequest.User,
                IsLocal = isLocal,
                Url = new UrlHelper(request),
                // As the configuration's IncludeErrorDetailPolicy says (Default counts as LocalOnly).
                IncludeErrorDetail = _errorDetailPolicy == IncludeErrorDetailPolicy.Always
                    || (_errorDetailPolicy != IncludeErrorDetailPolicy.Never && isLocal),
                VirtualPathRoot = string.IsNullOrEmpty(owinRequest.PathBase.Value) ? "/" : owinRequest.PathBase.Value,
            });

            // As Web API's OWIN request context does, the request's user is the thread's user too: code behind that
            // reads the thread gets this request's user (anonymous without one), never one left by an earlier request.
            Thread.CurrentPrincipal = owinRequest.User ?? new ClaimsPrincipal(new ClaimsIdentity());

            using (request)
            using (var sent = await _invoker.SendAsync(request, owinRequest.CallCancelled).ConfigureAwait(false))
            using (var response = await BufferObjectContentAsync(request, sent, owinRequest.CallCancelled).ConfigureAwait(false))
            {
                var owinResponse = context.Response;
                owinResponse.StatusCode = (int)response.StatusCode;
                owinResponse.ReasonPhrase = response.ReasonPhrase;
                foreach (var header in response.Headers)
                {
                    ((System.Collections.Generic.IDictionary<string, string[]>)owinResponse.Headers)[header.Key] = header.Value.ToArray();
                }

                if (response.Content == null)
                {
                    owinResponse.ContentLength = 0;
                    return;
                }

                // Reading ContentLength computes it where the content knows its length.
                var length = response.Content.Headers.ContentLength;
                foreach (var header in response.Content.Headers)
                {
                    ((System.Collections.Generic.IDictionary<string, string[]>)owinResponse.Headers)[header.Key] = header.Value.ToArray();
                }

                await response.Content.CopyToAsync(owinResponse.Body).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// As Web API's own adapter does, object content is serialized into a buffer before anything is sent, so a
        /// failure while serializing (a query that runs as the answer is written) is logged and answered with a 500.
        /// </summary>
        private static async Task<HttpResponseMessage> BufferObjectContentAsync(HttpRequestMessage request, HttpResponseMessage response, CancellationToken cancellationToken)
        {
            if (!(response.Content is ObjectContent))
            {
                return response;
            }

            try
            {
                await response.Content.LoadIntoBufferAsync().ConfigureAwait(false);
                return response;
            }
            catch (Exception exception)
            {
                var exceptionContext = new ExceptionContext(exception, new ExceptionContextCatchBlock("HttpMessageHandlerAdapterBufferContent", true, false), request, response);
                foreach (var logger in request.GetConfiguration().Services.GetExceptionLoggers())
                {
                    await logger.LogAsync(new ExceptionLoggerContext(exceptionContext), cancellationToken).ConfigureAwait(false);
                }

                return request.CreateErrorResponse(HttpStatusCode.InternalServerError, exception);
            }
        }
    }
}

namespace System.Net.Http
{
    using Microsoft.Owin;

    public static class OwinHttpRequestMessageExtensions
    {
        /// <summary>
        /// This gives null when only MS_OwinEnvironment is set. Web API's extension builds a
        /// context from that environment and stores it on the request.
        /// </summary>
        public static IOwinContext GetOwinContext(this HttpRequestMessage request)
        {
            return request.Properties.TryGetValue("MS_OwinContext", out var context) ? context as IOwinContext : null;
        }
    }
}
