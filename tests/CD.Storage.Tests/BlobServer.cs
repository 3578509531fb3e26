using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using Eldatix.AP.RESTServer.Infrastructure.CDStorage;
using Eldatix.AP.RESTServer.Infrastructure.CDStorage.Controllers;
using Eldatix.AP.RESTServer.Infrastructure.Extensions;
using Eldatix.AP.RESTServer.Infrastructure.Filters;
using Eldatix.CD.Storage;
using Microsoft.Owin.Hosting;
using Owin;

namespace CD.Storage.Tests
{
    /// <summary>
    /// Serves 084's blob endpoints over one file-system account on 127.0.0.1, with the
    /// configuration extensions a module host applies.
    /// </summary>
    internal sealed class BlobServer : IDisposable
    {
        /// <summary>
        /// This field is static because Web API constructs TestBlobController itself and the
        /// controller only reaches the account through it. Each new server overwrites it.
        /// </summary>
        internal static ICDStorageAccount Account;
        private readonly IDisposable _host;

        public BlobServer(string root)
        {
            Account = new CDStorageAccountFileSystem(root);
            // Every URL in the tests names container "box", so it must exist before the first PUT.
            Account.CreateBlobClient().GetContainerReference("box").CreateIfNotExistsAsync().Wait();

            var config = new HttpConfiguration();
            config.MapHttpAttributeRoutes();
            // Exceptions that reach the filter are appended to Log, where tests look for error
            // texts.
            config.AddExceptionFilter(new ExceptionFilter(Log.Add));
            config.DisableWebApiTrace();

            BaseAddress = $"http://127.0.0.1:{FreePort()}/";
            _host = WebApp.Start(BaseAddress, app => app.UseWebApi(config));
        }

        public string BaseAddress { get; }

        public List<string> Log { get; } = new List<string>();

        public void Dispose() => _host.Dispose();

        /// <summary>
        /// Binding port 0 makes the OS pick an unused loopback port. The port is then released so
        /// the host can bind it.
        /// </summary>
        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>
    /// Must be public for attribute routing to find it. Maps HEAD, GET, PUT and DELETE on
    /// blobs/{container}/{name} to BlobController for the one account.
    /// </summary>
    public class TestBlobController : BlobController
    {
        /// <summary>
        /// The blob always comes from BlobServer.Account, whatever account name the BlobRef
        /// carries.
        /// </summary>
        private static BlobRef Ref(string container, string name) =>
            new BlobRef("acct", container, BlobServer.Account.CreateBlobClient().GetContainerReference(container).GetBlobReference(name));

        [HttpHead, Route("blobs/{container}/{name}")]
        public Task<IHttpActionResult> HeadBlob(string container, string name, CancellationToken cancellationToken) => Head(Ref(container, name), null, cancellationToken);

        [HttpGet, Route("blobs/{container}/{name}")]
        public Task<IHttpActionResult> GetBlob(string container, string name, CancellationToken cancellationToken) => Get(Ref(container, name), null, null, cancellationToken);

        [HttpPut, Route("blobs/{container}/{name}")]
        public Task<IHttpActionResult> PutBlob(string container, string name, CancellationToken cancellationToken) => Put(Ref(container, name), null, null, cancellationToken);

        [HttpDelete, Route("blobs/{container}/{name}")]
        public Task<IHttpActionResult> DeleteBlob(string container, string name, CancellationToken cancellationToken) => Delete(Ref(container, name), cancellationToken);
    }
}
