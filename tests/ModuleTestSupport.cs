using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.CD.Module;
using Eldatix.CD.Module.Context;
using Microsoft.IdentityModel.Tokens;

namespace TestSupport
{
    /// <summary>
    /// Starts and stops a CD module as the module host does: a module context holding the module's settings
    /// ("uri") and the runtime service, then the entry point's OnStart, which starts its web app. Shared by the
    /// module tests.
    /// </summary>
    public static class CDModuleRunner
    {
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public static void Start(CDModuleEntryPoint entryPoint, string uri)
        {
            var context = (CDModuleContext)Activator.CreateInstance(typeof(CDModuleContext), BindingFlags.Instance | BindingFlags.NonPublic, null,
                new object[] { new Dictionary<string, string> { ["uri"] = uri }, "<ModuleManifest><Resources /></ModuleManifest>" }, null);
            var runtime = typeof(CDModuleContext).Assembly.GetType("Eldatix.CD.Module.Context.IModuleRuntime");
            typeof(CDModuleContext).GetMethod("AddService", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(context, new[] { new NoTraceRuntime(runtime).GetTransparentProxy() });
            typeof(CDModuleContext).GetProperty("Current").SetValue(null, context);
            typeof(CDModuleEntryPoint).GetMethod("OnStart", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(entryPoint, null);
        }

        public static void Stop(CDModuleEntryPoint entryPoint)
        {
            typeof(CDModuleEntryPoint).GetMethod("OnStop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(entryPoint, null);
        }

        /// <summary>
        /// The module runtime's service, without the runtime's trace listener: event sources the module adds are not traced.
        /// </summary>
        private sealed class NoTraceRuntime : RealProxy
        {
            public NoTraceRuntime(Type type) : base(type) { }

            public override IMessage Invoke(IMessage msg) => new ReturnMessage(null, null, 0, null, (IMethodCallMessage)msg);
        }
    }

    /// <summary>
    /// An identity server's signing key as a bearer-token check sees it: tokens signed with it for the issuer's
    /// resources, and the discovery document and key set that the check fetches.
    /// </summary>
    public sealed class TokenSigner
    {
        private readonly RSACryptoServiceProvider _key = new RSACryptoServiceProvider(2048);

        public string IssueToken(string issuer, IEnumerable<Claim> claims, RSA signingKey = null)
        {
            var credentials = new SigningCredentials(new RsaSecurityKey(signingKey ?? _key) { KeyId = "k1" }, SecurityAlgorithms.RsaSha256);
            var now = DateTime.UtcNow;
            var token = new JwtSecurityToken(issuer, issuer + "/resources", claims, now.AddMinutes(-1), now.AddHours(1), credentials);
            return new JwtSecurityTokenHandler().WriteToken(token);
        }

        public string Discovery(string issuer, string more = "") =>
            "{\"issuer\":\"" + issuer + "\",\"jwks_uri\":\"" + issuer + "/.well-known/openid-configuration/jwks\"" + more + "}";

        public string KeySet()
        {
            var key = _key.ExportParameters(false);
            return "{\"keys\":[{\"kty\":\"RSA\",\"use\":\"sig\",\"alg\":\"RS256\",\"kid\":\"k1\",\"n\":\"" + Base64UrlEncoder.Encode(key.Modulus) +
                   "\",\"e\":\"" + Base64UrlEncoder.Encode(key.Exponent) + "\"}]}";
        }
    }

    /// <summary>
    /// The shop-floor interface as a module test serves it on a free 127.0.0.1 port: its identity server's discovery
    /// document and signing keys (tokens signed with a key made here), and what the derived stand-in answers (JSON;
    /// null answers 404). Every request is recorded as "METHOD path body".
    /// </summary>
    public abstract class ShopFloorStandIn : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        /// <param name="paths">The paths served, each ending in '/'; all when none is given.</param>
        protected ShopFloorStandIn(params string[] paths)
        {
            Port = CDModuleRunner.FreePort();
            foreach (var path in paths.Length == 0 ? new[] { "/" } : paths) _listener.Prefixes.Add(BaseUri + path);
            _listener.Start();
            Task.Run(Serve);
        }

        protected TokenSigner Signer { get; } = new TokenSigner();

        public int Port { get; }

        public string BaseUri => $"http://127.0.0.1:{Port}";

        public string Issuer => BaseUri + "/shopfloorinterfaceidentity";

        /// <summary>
        /// "METHOD path body" of every request, in order.
        /// </summary>
        public ConcurrentQueue<string> Requests { get; } = new ConcurrentQueue<string>();

        /// <summary>
        /// The identity server's answer to a client-credentials token request.
        /// </summary>
        protected static string TokenAnswer(string token) => "{\"access_token\":\"" + token + "\",\"token_type\":\"Bearer\",\"expires_in\":3600}";

        /// <summary>
        /// The answer to a request other than for the discovery document or the signing keys; path is unescaped, with its query.
        /// </summary>
        protected abstract string Answer(string method, string path, string body, HttpListenerRequest request);

        protected virtual int Status(string answer) => answer == null ? 404 : 200;

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync().ConfigureAwait(false); }
                catch { return; }
                string body;
                using (var reader = new StreamReader(context.Request.InputStream)) body = reader.ReadToEnd();
                var path = Uri.UnescapeDataString(context.Request.Url.PathAndQuery);
                Requests.Enqueue(context.Request.HttpMethod + " " + path + " " + body);
                var answer = path.StartsWith("/shopfloorinterfaceidentity/.well-known/openid-configuration/jwks") ? Signer.KeySet()
                    : path.StartsWith("/shopfloorinterfaceidentity/.well-known/openid-configuration") ? Signer.Discovery(Issuer, ",\"token_endpoint\":\"" + Issuer + "/connect/token\"")
                    : Answer(context.Request.HttpMethod, path, body, context.Request);
                var bytes = Encoding.UTF8.GetBytes(answer ?? string.Empty);
                context.Response.StatusCode = Status(answer);
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public virtual void Dispose() => _listener.Close();
    }

    /// <summary>
    /// Where the daily-use database would be: a port on 127.0.0.1 that takes each connection and closes it at
    /// once, as no SQL Server is here. It counts the connections, so a test sees that a request went to the
    /// database.
    /// </summary>
    public sealed class AbsentDatabase : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private int _connections;

        public AbsentDatabase()
        {
            _listener.Start();
            Task.Run(Serve);
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public int Connections => _connections;

        private async Task Serve()
        {
            while (true)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync().ConfigureAwait(false); }
                catch { return; }
                Interlocked.Increment(ref _connections);
                client.Close();
            }
        }

        public void Dispose() => _listener.Stop();
    }
}
