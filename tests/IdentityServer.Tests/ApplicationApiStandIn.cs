using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace IdentityServer.Tests;

/// <summary>
/// Stand-in for the installation's application API (access-control settings, login events, user
/// patches, the stock daily-use devices), which is not here: every GET answers settings with no
/// restriction (no service-access limit, no retry policy, SAML off) and one device synchronized
/// now; every other request succeeds. The requests are recorded.
/// </summary>
public sealed class ApplicationApiStandIn : IDisposable
{
    private readonly HttpListener _listener = new();

    public ApplicationApiStandIn()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        BaseUri = $"http://127.0.0.1:{port}";
        _listener.Prefixes.Add(BaseUri + "/");
        _listener.Start();
        _ = Task.Run(ServeAsync);
    }

    public string BaseUri { get; }

    public ConcurrentQueue<string> Requests { get; } = new();

    private async Task ServeAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch (Exception) when (!_listener.IsListening)
            {
                return;
            }

            Requests.Enqueue(context.Request.HttpMethod + " " + context.Request.RawUrl);
            if (context.Request.HttpMethod == "GET")
            {
                var body = Encoding.UTF8.GetBytes("{\"AccessControlSettings\":{},\"IsEnabled\":false,\"value\":[{\"Id\":\"Device1\",\"Name\":\"Device 1\",\"LastSynchronizedOn\":\""
                    + DateTimeOffset.UtcNow.ToString("O") + "\",\"AuthenticationType\":1}]}");
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(body);
            }
            else
            {
                context.Response.StatusCode = 204;
            }

            context.Response.Close();
        }
    }

    public void Dispose()
    {
        _listener.Stop();
        _listener.Close();
    }
}
