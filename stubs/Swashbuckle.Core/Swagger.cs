// Stand-in for Swashbuckle.Core's Swagger model (not the real library).
namespace Swashbuckle.Swagger
{
    using System.Collections.Generic;
    using System.Web.Http.Description;
    using Newtonsoft.Json;

    /// <summary>A Swagger 2.0 document: what the docs route answers.</summary>
    public class SwaggerDocument
    {
        public string swagger = "2.0";

        public Info info;

        public string host;

        public string basePath;

        public IList<string> schemes;

        /// <summary>
        /// Swashbuckle maps each path to a PathItem with one field per HTTP method. Here a
        /// dictionary keyed by lower-case method name takes its place.
        /// </summary>
        public IDictionary<string, IDictionary<string, Operation>> paths;

        public IDictionary<string, Schema> definitions;
    }

    public class Info
    {
        public string version;

        public string title;
    }

    /// <summary>Builds the document of one API version at a root URL; null for a version it does not know.</summary>
    public interface ISwaggerProvider
    {
        SwaggerDocument GetSwagger(string rootUrl, string apiVersion);
    }

    public interface IOperationFilter
    {
        void Apply(Operation operation, SchemaRegistry schemaRegistry, ApiDescription apiDescription);
    }

    public class SchemaRegistry
    {
        public IDictionary<string, Schema> Definitions { get; } = new Dictionary<string, Schema>();
    }

    public class Schema
    {
        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public string type;

        [JsonProperty("format", NullValueHandling = NullValueHandling.Ignore)]
        public string format;

        [JsonProperty("example", NullValueHandling = NullValueHandling.Ignore)]
        public object example;
    }

    public class Operation
    {
        [JsonProperty("tags", NullValueHandling = NullValueHandling.Ignore)]
        public IList<string> tags;

        [JsonProperty("operationId")]
        public string operationId;

        [JsonProperty("consumes")]
        public IList<string> consumes;

        [JsonProperty("produces")]
        public IList<string> produces;

        [JsonProperty("parameters", NullValueHandling = NullValueHandling.Ignore)]
        public IList<Parameter> parameters;

        [JsonProperty("responses")]
        public IDictionary<string, Response> responses;
    }

    public class Parameter
    {
        [JsonProperty("name")]
        public string name;

        [JsonProperty("in")]
        public string @in;

        [JsonProperty("required")]
        public bool? required;

        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public string type;

        [JsonProperty("schema", NullValueHandling = NullValueHandling.Ignore)]
        public Schema schema;
    }

    public class Response
    {
        [JsonProperty("description")]
        public string description;

        [JsonProperty("schema", NullValueHandling = NullValueHandling.Ignore)]
        public Schema schema;

        [JsonProperty("examples", NullValueHandling = NullValueHandling.Ignore)]
        public object examples;
    }
}
