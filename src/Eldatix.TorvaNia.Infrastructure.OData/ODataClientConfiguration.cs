using System;
using System.Net.Http;
using Eldatix.TorvaNia.Security.Contracts;

namespace Eldatix.TorvaNia.Infrastructure.OData
{
    public class ODataClientConfiguration
    {
        public Uri BaseUri { get; set; }

        public string AccessToken { get; set; }

        public int CustomerId { get; set; }

        /// <summary>
        /// Client and scope for which TokenProvider fetches the bearer token when AccessToken is not given.
        /// </summary>
        public ODataClientAuthentication Authentication { get; set; }

        public ITokenProvider TokenProvider { get; set; }

        /// <summary>
        /// Time a request may take; not set: the HTTP client's default.
        /// </summary>
        public TimeSpan? RequestTimeout { get; set; }

        /// <summary>
        /// Runs on every request after the bearer token is set, for headers of the caller's own.
        /// </summary>
        public Action<HttpRequestMessage> BeforeRequestEventHandler { get; set; }
    }

    public class ODataClientAuthentication
    {
        public string ClientId { get; set; }

        public string Scope { get; set; }
    }
}
