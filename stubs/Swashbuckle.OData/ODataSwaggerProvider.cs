// Stand-in for Swashbuckle.OData's provider (not the real library).
namespace Swashbuckle.OData
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Web.Http;
    using Microsoft.AspNet.OData.Extensions;
    using Microsoft.AspNet.OData.Routing;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.OData.Edm;
    using Swashbuckle.Application;
    using Swashbuckle.Swagger;

    /// <summary>
    /// The default provider's document, plus for each OData route of the configuration: each entity set
    /// (get, post), its entities by key (get, put, patch, delete) and the operations bound to them.
    /// </summary>
    public class ODataSwaggerProvider : ISwaggerProvider
    {
        private readonly ISwaggerProvider _defaultProvider;
        private readonly HttpConfiguration _httpConfig;

        public ODataSwaggerProvider(ISwaggerProvider defaultProvider, SwaggerDocsConfig swaggerDocsConfig, HttpConfiguration httpConfig)
        {
            // The docs config is ignored in this stub.
            _defaultProvider = defaultProvider;
            _httpConfig = httpConfig;
        }

        public SwaggerDocument GetSwagger(string rootUrl, string apiVersion)
        {
            var document = _defaultProvider.GetSwagger(rootUrl, apiVersion);
            if (document == null)
            {
                return null;
            }

            foreach (var route in _httpConfig.Routes.OfType<ODataRoute>())
            {
                var model = GetModel(route.PathRouteConstraint.RouteName);
                var prefix = "/" + (string.IsNullOrEmpty(route.RoutePrefix) ? string.Empty : route.RoutePrefix + "/");
                foreach (var entitySet in model.EntityContainer.EntitySets())
                {
                    var name = entitySet.Name;
                    Add(document, prefix + name, name, "get", "post");
                    Add(document, prefix + name + "({key})", name, "get", "put", "patch", "delete");
                    foreach (var operation in model.SchemaElements.OfType<IEdmOperation>().Where(o => o.IsBound))
                    {
                        var binding = operation.Parameters.First().Type;
                        var isCollection = binding.IsCollection();
                        var bound = isCollection ? binding.AsCollection().ElementType().Definition : binding.Definition;
                        if (bound == entitySet.EntityType())
                        {
                            Add(document, prefix + name + (isCollection ? string.Empty : "({key})") + "/" + operation.Name, name, operation is IEdmAction ? "post" : "get");
                        }
                    }
                }
            }

            return document;
        }

        /// <summary>The route's model, from a request container of that route.</summary>
        private IEdmModel GetModel(string routeName)
        {
            using (var request = new HttpRequestMessage())
            {
                request.SetConfiguration(_httpConfig);
                var model = request.CreateRequestContainer(routeName).GetRequiredService<IEdmModel>();
                request.DeleteRequestContainer(true);
                return model;
            }
        }

        private static void Add(SwaggerDocument document, string path, string tag, params string[] methods)
        {
            if (!document.paths.TryGetValue(path, out var pathItem))
            {
                document.paths[path] = pathItem = new Dictionary<string, Operation>();
            }

            foreach (var method in methods.Where(m => !pathItem.ContainsKey(m)))
            {
                // These operations carry no parameter, response or schema details, unlike
                // Swashbuckle.OData, which builds them from the EDM model.
                pathItem[method] = new Operation
                {
                    tags = new List<string> { tag },
                    operationId = tag + "_" + method,
                    produces = new List<string> { "application/json" },
                    parameters = new List<Parameter>(),
                };
            }
        }
    }
}
