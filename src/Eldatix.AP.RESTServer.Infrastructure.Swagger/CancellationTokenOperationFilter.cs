using System.Linq;
using System.Threading;
using System.Web.Http.Description;
using Swashbuckle.Swagger;

namespace Eldatix.AP.RESTServer.Infrastructure.Swagger
{
    /// <summary>
    /// Cancellation tokens are supplied by the host, not by the caller: they are no API parameters.
    /// </summary>
    public class CancellationTokenOperationFilter : IOperationFilter
    {
        public void Apply(Operation operation, SchemaRegistry schemaRegistry, ApiDescription apiDescription)
        {
            if (operation.parameters == null)
            {
                return;
            }

            // Swagger parameters carry no CLR type, so token names are taken from the API
            // description.
            var tokenNames = apiDescription.ParameterDescriptions
                .Where(p => p.ParameterDescriptor?.ParameterType == typeof(CancellationToken))
                .Select(p => p.Name)
                .ToList();

            // ToList copies the matches first, so the list is not changed while it is being
            // enumerated.
            foreach (var parameter in operation.parameters.Where(p => tokenNames.Contains(p.name)).ToList())
            {
                operation.parameters.Remove(parameter);
            }
        }
    }
}
