// Stand-in for Microsoft.AspNet.WebApi.Cors (not the real library): a global CORS policy, applied by a message handler.
namespace System.Web.Http.Cors
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// A CORS policy: comma-separated origins, headers, methods and exposed headers; "*" allows any.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public sealed class EnableCorsAttribute : Attribute
    {
        public EnableCorsAttribute(string origins, string headers, string methods, string exposedHeaders)
        {
            Origins = Split(origins);
            Headers = Split(headers);
            Methods = Split(methods);
            ExposedHeaders = Split(exposedHeaders);
        }

        public IList<string> Origins { get; }

        public IList<string> Headers { get; }

        public IList<string> Methods { get; }

        public IList<string> ExposedHeaders { get; }

        internal static bool Allows(IList<string> allowed, string value) =>
            allowed.Contains("*") || allowed.Contains(value, StringComparer.OrdinalIgnoreCase);

        private static IList<string> Split(string values) =>
            (values ?? string.Empty).Split(',').Select(v => v.Trim()).Where(v => v.Length > 0).ToList();
    }

    internal sealed class CorsMessageHandler : DelegatingHandler
    {
        private readonly EnableCorsAttribute _policy;

        public CorsMessageHandler(EnableCorsAttribute policy)
        {
            _policy = policy;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var origin = request.Headers.TryGetValues("Origin", out var origins) ? origins.FirstOrDefault() : null;
            if (origin == null || !EnableCorsAttribute.Allows(_policy.Origins, origin))
            {
                return await base.SendAsync(request, cancellationToken);
            }

            var allowOrigin = _policy.Origins.Contains("*") ? "*" : origin;
            if (request.Method == HttpMethod.Options && request.Headers.TryGetValues("Access-Control-Request-Method", out var methods))
            {
                var method = methods.First();
                if (!EnableCorsAttribute.Allows(_policy.Methods, method))
                {
                    return request.CreateResponse(HttpStatusCode.BadRequest);
                }

                var preflight = request.CreateResponse(HttpStatusCode.OK);
                preflight.Headers.Add("Access-Control-Allow-Origin", allowOrigin);
                preflight.Headers.Add("Access-Control-Allow-Methods", method);
                // Requested headers are echoed here without being checked against Headers in this
                // stub, unlike Web API CORS, which rejects a preflight that asks for headers
                // outside the policy.
                if (request.Headers.TryGetValues("Access-Control-Request-Headers", out var headers))
                {
                    preflight.Headers.Add("Access-Control-Allow-Headers", string.Join(",", headers));
                }

                return preflight;
            }

            var response = await base.SendAsync(request, cancellationToken);
            response.Headers.Add("Access-Control-Allow-Origin", allowOrigin);
            if (_policy.ExposedHeaders.Count > 0)
            {
                response.Headers.Add("Access-Control-Expose-Headers", string.Join(",", _policy.ExposedHeaders));
            }

            return response;
        }
    }
}

namespace System.Web.Http
{
    using System.Web.Http.Cors;

    public static class CorsHttpConfigurationExtensions
    {
        public static void EnableCors(this HttpConfiguration httpConfiguration, EnableCorsAttribute defaultPolicyProvider)
        {
            httpConfiguration.MessageHandlers.Add(new CorsMessageHandler(defaultPolicyProvider));
        }
    }
}
