using System.Collections.Generic;
using System.Linq;
using System.Web.Http.Description;
using Swashbuckle.Swagger;

namespace Eldatix.AP.RESTServer.Infrastructure.Swagger
{
    /// <summary>
    /// Lists only JSON as request and response media type of operations that offer it.
    /// </summary>
    public class OnlyJsonMimeTypesOperationFilter : IOperationFilter
    {
        private const string Json = "application/json";

        public void Apply(Operation operation, SchemaRegistry schemaRegistry, ApiDescription apiDescription)
        {
            operation.consumes = OnlyJson(operation.consumes);
            operation.produces = OnlyJson(operation.produces);
        }

        private static IList<string> OnlyJson(IList<string> mediaTypes)
        {
            return mediaTypes != null && mediaTypes.Contains(Json) ? new List<string> { Json } : mediaTypes;
        }
    }
}
