using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Web.Http;
using Eldatix.AP.Store.Module;
using Eldatix.CD.Storage;
using Microsoft.Owin.Hosting;
using Owin;

namespace AP.Tests
{
    /// <summary>
    /// The AP Store's Web API configuration served the way its module entry point serves it
    /// (WebApp.Start + UseWebApi) on 127.0.0.1, over file-system storage in a temp folder. The store
    /// keeps its package catalogue per process, so all tests share one store and use their own ids.
    /// </summary>
    internal sealed class StoreServer
    {
        private static readonly Lazy<StoreServer> SharedServer = new Lazy<StoreServer>(() => new StoreServer());

        private readonly IDisposable _webApp;

        private StoreServer()
        {
            StorageRoot = Path.Combine(Path.GetTempPath(), "apstore-" + Guid.NewGuid().ToString("N"));
            Uri = new Uri($"http://127.0.0.1:{FreePort()}/");
            var settings = new Dictionary<string, string>
            {
                ["uri"] = Uri.ToString(),
                ["storageType"] = "cdstorage-cache",
                ["trackingConfiguration"] = "[{\"type\":\"EventSource\"}]",
            };
            _webApp = WebApp.Start(Uri.ToString(), app =>
            {
                var config = new HttpConfiguration();
                new APStoreHttpConfiguration(new FileSystemStorageManager(StorageRoot)).Configure(config, settings, settings);
                app.UseWebApi(config);
            });
        }

        public static StoreServer Shared => SharedServer.Value;

        public string StorageRoot { get; }

        public Uri Uri { get; }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private sealed class FileSystemStorageManager : ICDStorageManager
        {
            private readonly string _root;

            public FileSystemStorageManager(string root) => _root = root;

            public bool HasAccount(string name) => true;

            public ICDStorageAccount GetAccount(string name) => new CDStorageAccountFileSystem(Path.Combine(_root, name));
        }
    }
}
