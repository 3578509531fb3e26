using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Configuration;
using Newtonsoft.Json.Linq;

namespace Synchronization.Tests
{
    /// <summary>
    /// The shop-floor server that the terminal's notification client posts to: a recorder on 127.0.0.1, which also hands
    /// out the service token. It starts once for all test classes, as the notification client is built once per process
    /// and keeps the address it was first given.
    /// </summary>
    internal static class ShopFloorServer
    {
        private static readonly HttpListener Listener = new HttpListener();

        public static readonly BlockingCollection<(string Method, JObject Body)> Posted = new BlockingCollection<(string, JObject)>();

        static ShopFloorServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var baseUri = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}";
            probe.Stop();
            Listener.Prefixes.Add(baseUri + "/");
            Listener.Start();
            Task.Run(Serve);
            ConnectivitySettings.Instance.ShopFloorInterfaceBaseUri = baseUri;
            SecuritySettings.Instance.CustomerSecret = "local";
            SecuritySettings.Instance.BrandId = 1;
        }

        /// <summary>
        /// Starts the server and points the settings at it, the first time only.
        /// </summary>
        public static void Start()
        {
        }

        private static async Task Serve()
        {
            while (Listener.IsListening)
            {
                var context = await Listener.GetContextAsync().ConfigureAwait(false);
                string body;
                using (var reader = new StreamReader(context.Request.InputStream)) body = reader.ReadToEnd();
                var path = context.Request.Url.AbsolutePath;
                var answer = "{}";
                if (path.EndsWith("/connect/token"))
                    answer = "{\"access_token\":\"t\",\"token_type\":\"Bearer\",\"expires_in\":3600}";
                else
                    Posted.Add((path.Substring(path.LastIndexOf('/') + 1), JObject.Parse(body)));
                var bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }
}
