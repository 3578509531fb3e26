using System;
using System.Collections.Generic;
using System.Web.Http.Description;
using Swashbuckle.Swagger;

namespace Eldatix.AP.RESTServer.Infrastructure.Swagger
{
    /// <summary>
    /// Adds a JSON example to the success response of operations whose declared response type can be
    /// created: a new instance of that type with its default values.
    /// </summary>
    public class ExamplesOperationFilter : IOperationFilter
    {
        public void Apply(Operation operation, SchemaRegistry schemaRegistry, ApiDescription apiDescription)
        {
            var responseType = apiDescription.ResponseDescription?.ResponseType;
            if (responseType == null || responseType.IsAbstract || responseType.IsInterface || responseType == typeof(string)
                || responseType.GetConstructor(Type.EmptyTypes) == null || operation.responses == null
                || !operation.responses.TryGetValue("200", out var response))
            {
                return;
            }

            response.examples = new Dictionary<string, object> { ["application/json"] = Activator.CreateInstance(responseType) };
        }
    }
}
