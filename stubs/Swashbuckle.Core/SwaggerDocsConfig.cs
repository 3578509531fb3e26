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

        /// <summary>
        /// The first conflicting action wins here. Swashbuckle's default throws
        /// NotSupportedException for a path and method shared by several actions.
        /// </summary>
        internal Func<IEnumerable<ApiDescription>, ApiDescription> ConflictingActionsResolver { get; private set; } = actions => actions.First();

        internal Func<HttpRequestMessage, string> RootUrlResolver { get; private set; }

        internal Func<ISwaggerProvider, ISwaggerProvider> CustomProviderFactory { get; private set; } = provider => provider;

        internal bool FullTypeNamesInSchemaIds { get; private set; }

        public void ResolveConflictingActions(Func<IEnumerable<ApiDescription>, ApiDescription> conflictingActionsResolver)
        {
            ConflictingActionsResolver = conflictingActionsResolver;
        }

        public void RootUrl(Func<HttpRequestMessage, string> rootUrlResolver)
        {
            RootUrlResolver = rootUrlResolver;
        }

        public void CustomProvider(Func<ISwaggerProvider, ISwaggerProvider> customProviderFactory)
        {
            CustomProviderFactory = customProviderFactory;
        }

        /// <summary>Kept for the generator; this stand-in names no schemas.</summary>
        public void UseFullTypeNameInSchemaIds()
        {
            FullTypeNamesInSchemaIds = true;
        }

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

        /// <summary>
        /// camelCase is ignored here. Swashbuckle camel-cases the enum names when it is true.
        /// </summary>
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

        /// <summary>Serves a page at swagger/ui/index that links to the document (no Swagger UI assets here).</summary>
        public void EnableSwaggerUi(Action<object> configure = null)
        {
            HttpConfig.Routes.MapHttpRoute("swagger_ui", "swagger/ui/index", null, null, new SwaggerUiHandler());
        }
    }

    internal sealed class SwaggerUiHandler : HttpMessageHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var docs = new Uri(request.RequestUri, "../docs/v1");
            var response = request.CreateResponse(HttpStatusCode.OK);
            response.Content = new StringContent($"<html><body><a href=\"{docs}\">{docs}</a></body></html>", System.Text.Encoding.UTF8, "text/html");
            return Task.FromResult(response);
        }
    }

    public static class HttpConfigurationExtensions
    {
        public static SwaggerEnabledConfiguration EnableSwagger(this HttpConfiguration httpConfig, Action<SwaggerDocsConfig> configure)
        {
            return httpConfig.EnableSwagger(null, configure);
        }

        /// <summary>
        /// Here the string is taken as the document's root URL. Swashbuckle's overload with this
        /// shape takes the docs route template instead.
        /// </summary>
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
            // The fallback is the scheme, host and port only, without the virtual path root that
            // Swashbuckle's default resolver appends.
            var rootUrl = _rootUrl ?? _docsConfig.RootUrlResolver?.Invoke(request) ?? request.RequestUri.GetLeftPart(UriPartial.Authority);
            var document = _docsConfig.CustomProviderFactory(new SwaggerGenerator(_httpConfig, _docsConfig)).GetSwagger(rootUrl, apiVersion);
            return Task.FromResult(document == null
                ? request.CreateResponse(HttpStatusCode.NotFound)
                : request.CreateResponse(HttpStatusCode.OK, document, _httpConfig.Formatters.JsonFormatter));
        }
    }

    /// <summary>The default provider: one operation per path and method of Web API's ApiExplorer.</summary>
    internal sealed class SwaggerGenerator : ISwaggerProvider
    {
        private readonly HttpConfiguration _httpConfig;
        private readonly SwaggerDocsConfig _docsConfig;

        public SwaggerGenerator(HttpConfiguration httpConfig, SwaggerDocsConfig docsConfig)
        {
            _httpConfig = httpConfig;
            _docsConfig = docsConfig;
        }

        public SwaggerDocument GetSwagger(string rootUrl, string apiVersion)
        {
            // Unlike Swashbuckle, which throws UnknownApiVersion for a version it does not know
            // (its handler then answers 404), this stub returns null.
            if (apiVersion != _docsConfig.Version)
            {
                return null;
            }

            var schemaRegistry = new SchemaRegistry();
            var filters = _docsConfig.OperationFilters.Select(create => create()).ToList();
            var paths = new SortedDictionary<string, IDictionary<string, Operation>>(StringComparer.Ordinal);
            var groups = _httpConfig.Services.GetApiExplorer().ApiDescriptions
                .GroupBy(d => ("/" + d.RelativePath.Split('?')[0], d.HttpMethod.Method.ToLowerInvariant()));
            foreach (var group in groups)
            {
                var (path, method) = group.Key;
                var apiDescription = group.Count() == 1 ? group.First() : _docsConfig.ConflictingActionsResolver(group);
                if (!paths.TryGetValue(path, out var pathItem))
                {
                    paths[path] = pathItem = new Dictionary<string, Operation>();
                }

                var operation = CreateOperation(apiDescription);
                foreach (var filter in filters)
                {
                    filter.Apply(operation, schemaRegistry, apiDescription);
                }

                pathItem[method] = operation;
            }

            var rootUri = new Uri(rootUrl);
            return new SwaggerDocument
            {
                info = new Info { version = _docsConfig.Version, title = _docsConfig.Title },
                host = rootUri.Authority,
                basePath = rootUri.AbsolutePath,
                schemes = new[] { rootUri.Scheme },
                paths = paths,
                definitions = schemaRegistry.Definitions,
            };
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
