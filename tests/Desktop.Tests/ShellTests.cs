using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Eldatix.TorvaNia.ShopFloorInterface.Shell.Utils;
using Xunit;

namespace Desktop.Tests
{
    // The shop-floor shell's window (WPF, WebView2) does not run here, nor do its script commands: SFIScriptCommands
    // holds the WPF window, which Mono cannot load. The check that the shell polls before it shows the page runs.
    public class ShellTests : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _baseUri;

        public ShellTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _baseUri = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(_baseUri);
            _listener.Start();
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); } catch { return; }
                var path = context.Request.Url.AbsolutePath;
                context.Response.StatusCode = path == "/local" ? 200 : path == "/empty" ? 204 : 404;
                context.Response.Close();
            }
        }

        public void Dispose() => _listener.Close();

        [Fact]
        public async Task The_shop_floor_address_counts_as_available_only_when_it_answers_200()
        {
            Assert.True(await UriChecker.IsUriAvailableAsync(_baseUri + "local"));
            Assert.False(await UriChecker.IsUriAvailableAsync(_baseUri + "empty"));
            Assert.False(await UriChecker.IsUriAvailableAsync(_baseUri + "missing"));
            Assert.False(await UriChecker.IsUriAvailableAsync("not an address"));
        }
    }
}
