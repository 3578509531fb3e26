using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Eldatix.CD.Discovery.Client;
using Eldatix.CD.Discovery.Contracts;
using Newtonsoft.Json;
using Xunit;

namespace CD.Manager.Tests
{
    public class DiscoveryClientTests
    {
        /// <summary>
        /// No part of the program serves discovery, so a small service on 127.0.0.1 keeps the
        /// registered services per partition and answers 404 for unknown ones.
        /// </summary>
        private sealed class DiscoveryStandIn : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            private readonly ConcurrentDictionary<string, string> _services = new ConcurrentDictionary<string, string>();

            public DiscoveryStandIn()
            {
                // Port 0 makes the system choose a free port; the probe only reads it and frees it
                // for the HttpListener.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Uri = new Uri($"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/");
                probe.Stop();
                _listener.Prefixes.Add(Uri.ToString());
                _listener.Start();
                // Not awaited: the loop runs until Dispose closes the listener.
                Task.Run(Serve);
            }

            public Uri Uri { get; }

            private async Task Serve()
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    // GetContextAsync throws once the listener is closed, which ends the loop.
                    try { context = await _listener.GetContextAsync(); }
                    catch (Exception) { return; }

                    // Trimmed so the path matches the keys stored on POST, which have no leading
                    // or trailing slash.
                    var path = context.Request.Url.AbsolutePath.Trim('/');
                    string body = null;
                    var status = 200;
                    if (context.Request.HttpMethod == "POST" && path == "v1.0/services")
                    {
                        // The POST answer echoes the posted body, so the registered partition the
                        // test sees is the one the client put in the ServiceInfo.
                        body = new StreamReader(context.Request.InputStream).ReadToEnd();
                        var info = JsonConvert.DeserializeObject<ServiceInfo>(body);
                        // Registering the same service in the same partition again overwrites the
                        // stored body.
                        _services[$"v1.0/services/{info.PartitionId}/{info.ServiceId}"] = body;
                    }
                    else if (context.Request.HttpMethod == "DELETE")
                        status = _services.TryRemove(path, out _) ? 200 : 404;
                    else
                        status = _services.TryGetValue(path, out body) ? 200 : 404;

                    context.Response.StatusCode = status;
                    // A 404 is answered with an empty body.
                    var bytes = Encoding.UTF8.GetBytes(body ?? "");
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            }

            public void Dispose() => _listener.Close();
        }

        [Fact]
        public async Task Service_IsRegisteredFoundAndRemoved()
        {
            using (var discovery = new DiscoveryStandIn())
            using (var client = new DiscoveryClient(discovery.Uri, "plant-1"))
            {
                var registered = await client.RegisterServiceAsync(new ServiceInfo { ServiceId = "stock" });
                Assert.Equal("plant-1", registered.PartitionId);

                Assert.True(await client.CheckIfExistsAsync("stock"));
                Assert.Equal("stock", (await client.GetServiceAsync("stock")).ServiceId);
                // A lookup in another partition hits no key, gets a 404, and the client returns
                // null.
                Assert.Null(await client.TryGetServiceAsync("stock", "plant-2"));

                await client.UnregisterServiceAsync("stock");
                Assert.False(await client.CheckIfExistsAsync("stock"));
            }
        }
    }
}
