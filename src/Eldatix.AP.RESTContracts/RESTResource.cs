using System.IO;
using System.Net;

namespace Eldatix.AP.RESTContracts
{
    public class RESTResource
    {
        public Stream Stream { get; set; }

        public string ETag { get; set; }
    }

    /// <summary>
    /// Unlike RESTResource, this also carries the HTTP status code.
    /// </summary>
    public class RestResourceStream
    {
        public HttpStatusCode HttpStatusCode { get; set; }

        public Stream Stream { get; set; }

        public string ETag { get; set; }
    }

    /// <summary>
    /// This is the typed counterpart of RestResourceStream, holding an object of type T instead of
    /// a stream.
    /// </summary>
    public class RestResourceObject<T>
    {
        public HttpStatusCode HttpStatusCode { get; set; }

        public string ETag { get; set; }

        public T Object { get; set; }
    }
}
