// Stand-in for Microsoft.Owin's context types (not the real library). Every value lives in the OWIN
// environment dictionary under its OWIN key, so middleware that changes the dictionary is seen by the rest.
namespace Microsoft.Owin
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Security.Claims;
    using System.Security.Principal;
    using System.Threading;
    using Microsoft.Owin.Security;

    /// <summary>
    /// Only User is offered here. Microsoft.Owin's IAuthenticationManager also has the
    /// authenticate, challenge, sign-in and sign-out members.
    /// </summary>
    public interface IOwinContext
    {
        IDictionary<string, object> Environment { get; }

        IOwinRequest Request { get; }

        IOwinResponse Response { get; }

        IAuthenticationManager Authentication { get; }

        T Get<T>(string key);

        IOwinContext Set<T>(string key, T value);
    }

    public interface IOwinRequest
    {
        IDictionary<string, object> Environment { get; }

        IOwinContext Context { get; }

        string Method { get; set; }

        string Scheme { get; set; }

        bool IsSecure { get; }

        HostString Host { get; set; }

        PathString PathBase { get; set; }

        PathString Path { get; set; }

        QueryString QueryString { get; set; }

        IReadableStringCollection Query { get; }

        Uri Uri { get; }

        IHeaderDictionary Headers { get; }

        Stream Body { get; set; }

        string RemoteIpAddress { get; set; }

        int? RemotePort { get; set; }

        CancellationToken CallCancelled { get; set; }

        IPrincipal User { get; set; }
    }

    public interface IOwinResponse
    {
        IDictionary<string, object> Environment { get; }

        IOwinContext Context { get; }

        int StatusCode { get; set; }

        string ReasonPhrase { get; set; }

        IHeaderDictionary Headers { get; }

        Stream Body { get; set; }

        long? ContentLength { get; set; }

        string ContentType { get; set; }
    }

    public class OwinContext : IOwinContext
    {
        /// <summary>
        /// Both bodies stay null here. Microsoft.Owin's parameterless constructor sets the request
        /// and response bodies to Stream.Null.
        /// </summary>
        public OwinContext()
            : this(new Dictionary<string, object>(StringComparer.Ordinal))
        {
            Environment["owin.RequestHeaders"] = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            Environment["owin.ResponseHeaders"] = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
        }

        public OwinContext(IDictionary<string, object> environment)
        {
            Environment = environment ?? throw new ArgumentNullException(nameof(environment));
            Request = new OwinRequest(this);
            Response = new OwinResponse(this);
            Authentication = new AuthenticationManager(this);
        }

        public IDictionary<string, object> Environment { get; }

        public IOwinRequest Request { get; }

        public IOwinResponse Response { get; }

        public IAuthenticationManager Authentication { get; }

        /// <summary>
        /// A stored value of another type gives default here. Microsoft.Owin casts the value, so a
        /// type mismatch throws InvalidCastException.
        /// </summary>
        public T Get<T>(string key) => Environment.TryGetValue(key, out var value) && value is T t ? t : default;

        public IOwinContext Set<T>(string key, T value)
        {
            Environment[key] = value;
            return this;
        }
    }

    public class OwinRequest : IOwinRequest
    {
        private readonly IOwinContext _context;

        public OwinRequest(IOwinContext context)
        {
            _context = context;
        }

        public IDictionary<string, object> Environment => _context.Environment;

        public IOwinContext Context => _context;

        public string Method
        {
            get => _context.Get<string>("owin.RequestMethod");
            set => _context.Set("owin.RequestMethod", value);
        }

        public string Scheme
        {
            get => _context.Get<string>("owin.RequestScheme");
            set => _context.Set("owin.RequestScheme", value);
        }

        public bool IsSecure => string.Equals(Scheme, "https", StringComparison.OrdinalIgnoreCase);

        public HostString Host
        {
            get => new HostString(Headers["Host"]);
            set => Headers.Set("Host", value.Value);
        }

        public PathString PathBase
        {
            get => new PathString(_context.Get<string>("owin.RequestPathBase"));
            set => _context.Set("owin.RequestPathBase", value.Value);
        }

        public PathString Path
        {
            get => new PathString(_context.Get<string>("owin.RequestPath"));
            set => _context.Set("owin.RequestPath", value.Value);
        }

        public QueryString QueryString
        {
            get => new QueryString(_context.Get<string>("owin.RequestQueryString"));
            set => _context.Set("owin.RequestQueryString", value.Value);
        }

        public IReadableStringCollection Query => new ReadableStringCollection(ReadableStringCollection.ParseQuery(QueryString.Value));

        public Uri Uri => new Uri(Scheme + "://" + Host.Value + PathBase.Value + Path.Value + (QueryString.HasValue ? "?" + QueryString.Value : string.Empty));

        public IHeaderDictionary Headers => new HeaderDictionary(_context.Get<IDictionary<string, string[]>>("owin.RequestHeaders"));

        public Stream Body
        {
            get => _context.Get<Stream>("owin.RequestBody");
            set => _context.Set("owin.RequestBody", value);
        }

        public string RemoteIpAddress
        {
            get => _context.Get<string>("server.RemoteIpAddress");
            set => _context.Set("server.RemoteIpAddress", value);
        }

        public int? RemotePort
        {
            get => int.TryParse(_context.Get<string>("server.RemotePort"), out var port) ? port : (int?)null;
            set => _context.Set("server.RemotePort", value?.ToString());
        }

        public CancellationToken CallCancelled
        {
            get => _context.Get<CancellationToken>("owin.CallCancelled");
            set => _context.Set("owin.CallCancelled", value);
        }

        public IPrincipal User
        {
            get => _context.Get<IPrincipal>("server.User");
            set => _context.Set("server.User", value);
        }
    }

    public class OwinResponse : IOwinResponse
    {
        private readonly IOwinContext _context;

        public OwinResponse(IOwinContext context)
        {
            _context = context;
        }

        public IDictionary<string, object> Environment => _context.Environment;

        public IOwinContext Context => _context;

        public int StatusCode
        {
            get => _context.Environment.TryGetValue("owin.ResponseStatusCode", out var value) && value is int code ? code : 200;
            set => _context.Set("owin.ResponseStatusCode", value);
        }

        public string ReasonPhrase
        {
            get => _context.Get<string>("owin.ResponseReasonPhrase");
            set => _context.Set("owin.ResponseReasonPhrase", value);
        }

        public IHeaderDictionary Headers => new HeaderDictionary(_context.Get<IDictionary<string, string[]>>("owin.ResponseHeaders"));

        public Stream Body
        {
            get => _context.Get<Stream>("owin.ResponseBody");
            set => _context.Set("owin.ResponseBody", value);
        }

        public long? ContentLength
        {
            get => long.TryParse(Headers["Content-Length"], out var length) ? length : (long?)null;
            set
            {
                if (value.HasValue)
                {
                    Headers.Set("Content-Length", value.Value.ToString());
                }
                else
                {
                    Headers.Remove("Content-Length");
                }
            }
        }

        public string ContentType
        {
            get => Headers["Content-Type"];
            set => Headers.Set("Content-Type", value);
        }
    }
}

namespace Microsoft.Owin.Security
{
    using System.Security.Claims;
    using System.Security.Principal;

    public interface IAuthenticationManager
    {
        ClaimsPrincipal User { get; set; }
    }

    internal sealed class AuthenticationManager : IAuthenticationManager
    {
        private readonly Microsoft.Owin.IOwinContext _context;

        public AuthenticationManager(Microsoft.Owin.IOwinContext context)
        {
            _context = context;
        }

        public ClaimsPrincipal User
        {
            get
            {
                var user = _context.Request.User;
                return user == null ? null : user as ClaimsPrincipal ?? new ClaimsPrincipal(user);
            }

            set => _context.Request.User = value;
        }
    }
}
