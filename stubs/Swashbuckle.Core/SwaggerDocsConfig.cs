// Stand-in for Swashbuckle.Core's configuration and generator (not the real library).
namespace Swashbuckle.Application
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Web.Http;
    using System.Web.Http.Description;
    using System.Web.Http.Routing;
    using Swashbuckle.Swagger;

    public class SwaggerDocsConfig
    {
        internal List<Func<IOperationFilter>> OperationFilters { get; } = new List<Func<IOperationFilter>>();

        internal string Version { get; private set; } = "v1";

        internal string Title { get; private set; }

        internal List<string> XmlCommentPaths { get; } = new List<string>();

        internal bool EnumsAsStrings { get; private set; }

        public void OperationFilter<TFilter>() where TFilter : IOperationFilter, new()
        {
            OperationFilters.Add(() => new TFilter());
        }

        public void SingleApiVersion(string version, string title)
        {
            Version = version;
            Title = title;
        }

        /// <summary>Kept for the generator; this stand-in reads no XML comments.</summary>
        public void IncludeXmlComments(string xmlCommentsPath)
        {
            XmlCommentPaths.Add(xmlCommentsPath);
        }

        public void DescribeAllEnumsAsStrings(bool camelCase = false)
        {
            EnumsAsStrings = true;
        }
    }

    public class SwaggerEnabledConfiguration
    {
        internal SwaggerEnabledConfiguration(HttpConfiguration httpConfig)
        {
            HttpConfig = httpConfig;
        }

        internal HttpConfiguration HttpConfig { get; }
    }

    public static class HttpConfigurationExtensions
    {
        public static SwaggerEnabledConfiguration EnableSwagger(this HttpConfiguration httpConfig, string rootUrl, Action<SwaggerDocsConfig> configure = null)
        {
            var docsConfig = new SwaggerDocsConfig();
            configure?.Invoke(docsConfig);
            httpConfig.Routes.MapHttpRoute(
                "swagger_docs",
                "swagger/docs/{apiVersion}",
                null,
                null,
                new SwaggerDocsHandler(httpConfig, rootUrl, docsConfig));
            return new SwaggerEnabledConfiguration(httpConfig);
        }
    }

    internal sealed class SwaggerDocsHandler : HttpMessageHandler
    {
        private readonly HttpConfiguration _httpConfig;
        private readonly string _rootUrl;
        private readonly SwaggerDocsConfig _docsConfig;

        public SwaggerDocsHandler(HttpConfiguration httpConfig, string rootUrl, SwaggerDocsConfig docsConfig)
        {
            _httpConfig = httpConfig;
            _rootUrl = rootUrl;
            _docsConfig = docsConfig;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var apiVersion = request.GetRouteData()?.Values["apiVersion"] as string;
            if (apiVersion != _docsConfig.Version)
            {
                return Task.FromResult(request.CreateResponse(HttpStatusCode.NotFound));
            }

            var schemaRegistry = new SchemaRegistry();
            var filters = _docsConfig.OperationFilters.Select(create => create()).ToList();
            var paths = new SortedDictionary<string, Dictionary<string, Operation>>(StringComparer.Ordinal);
            foreach (var apiDescription in _httpConfig.Services.GetApiExplorer().ApiDescriptions)
            {
                var path = "/" + apiDescription.RelativePath.Split('?')[0];
                if (!paths.TryGetValue(path, out var pathItem))
                {
                    paths[path] = pathItem = new Dictionary<string, Operation>();
                }

                var method = apiDescription.HttpMethod.Method.ToLowerInvariant();
                if (pathItem.ContainsKey(method))
                {
                    continue;
                }

                var operation = CreateOperation(apiDescription);
                foreach (var filter in filters)
                {
                    filter.Apply(operation, schemaRegistry, apiDescription);
                }

                pathItem[method] = operation;
            }

            var rootUri = new Uri(_rootUrl ?? request.RequestUri.GetLeftPart(UriPartial.Authority));
            var document = new
            {
                swagger = "2.0",
                info = new { version = _docsConfig.Version, title = _docsConfig.Title },
                host = rootUri.Authority,
                basePath = rootUri.AbsolutePath,
                schemes = new[] { rootUri.Scheme },
                paths,
                definitions = schemaRegistry.Definitions,
            };
            return Task.FromResult(request.CreateResponse(HttpStatusCode.OK, document, _httpConfig.Formatters.JsonFormatter));
        }

        private Operation CreateOperation(ApiDescription apiDescription)
        {
            var template = apiDescription.Route.RouteTemplate ?? string.Empty;
            var mediaTypes = apiDescription.SupportedResponseFormatters.SelectMany(f => f.SupportedMediaTypes).Select(m => m.MediaType).Distinct().ToList();
            return new Operation
            {
                tags = new List<string> { apiDescription.ActionDescriptor.ControllerDescriptor.ControllerName },
                operationId = apiDescription.ActionDescriptor.ControllerDescriptor.ControllerName + "_" + apiDescription.ActionDescriptor.ActionName,
                consumes = apiDescription.SupportedRequestBodyFormatters.SelectMany(f => f.SupportedMediaTypes).Select(m => m.MediaType).Distinct().ToList(),
                produces = mediaTypes,
                parameters = apiDescription.ParameterDescriptions.Select(p => new Parameter
                {
                    name = p.Name,
                    @in = p.Source == ApiParameterSource.FromBody ? "body" : template.Contains("{" + p.Name) ? "path" : "query",
                    required = p.ParameterDescriptor == null || !p.ParameterDescriptor.IsOptional,
                    type = p.Source == ApiParameterSource.FromBody ? null : TypeName(p.ParameterDescriptor?.ParameterType),
                    schema = p.Source == ApiParameterSource.FromBody ? new Schema { type = TypeName(p.ParameterDescriptor?.ParameterType) } : null,
                }).ToList(),
                responses = new Dictionary<string, Response>
                {
                    ["200"] = new Response
                    {
                        description = "OK",
                        schema = apiDescription.ResponseDescription.ResponseType == null ? null : new Schema { type = TypeName(apiDescription.ResponseDescription.ResponseType) },
                    },
                },
            };
        }

        private string TypeName(Type type)
        {
            if (type == null)
            {
                return "object";
            }

            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string) || type == typeof(Guid) || type == typeof(DateTime) || type == typeof(DateTimeOffset) || (type.IsEnum && _docsConfig.EnumsAsStrings))
            {
                return "string";
            }

            if (type == typeof(bool))
            {
                return "boolean";
            }

            if (type.IsPrimitive || type.IsEnum)
            {
                return type == typeof(float) || type == typeof(double) ? "number" : "integer";
            }

            return typeof(System.Collections.IEnumerable).IsAssignableFrom(type) ? "array" : "object";
        }
    }
}
