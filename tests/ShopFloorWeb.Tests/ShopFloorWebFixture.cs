using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Xunit;

namespace ShopFloorWeb.Tests;

/// <summary>
/// Starts, once for all tests, a server on 127.0.0.1 that stands in for the shop-floor identity server (its discovery
/// document only), an RSS feed and the daily-use services the backend client calls; then the web app itself through
/// its Program, on another port of 127.0.0.1, with its settings pointed at that server.
/// </summary>
public sealed class ShopFloorWebFixture : IAsyncLifetime
{
    private WebApplication _fakes;

    public string AppUri { get; private set; }
    public string FakesUri { get; private set; }

    /// <summary>Devices the stand-in daily-use service lists, by id.</summary>
    public ConcurrentDictionary<string, string> Devices { get; } = new();
    /// <summary>
    /// This is the raw body answered by UserSettings/Get. It is empty until a test sets it.
    /// </summary>
    public string UserSettings { get; set; } = "";
    /// <summary>
    /// While this is set, every backend request still gets recorded but is answered with 401.
    /// </summary>
    public bool Unauthorized { get; set; }

    /// <summary>Each request the stand-in services received: method, path and query, DeviceId and Authorization headers.</summary>
    public ConcurrentQueue<(string Method, string PathAndQuery, string DeviceId, string Authorization)> BackendRequests { get; } = new();

    /// <summary>
    /// Redirects are not followed, so challenge tests see the 302 and its Location header.
    /// </summary>
    public HttpClient Client { get; } = new(new HttpClientHandler { AllowAutoRedirect = false });

    public async Task InitializeAsync()
    {
        var fakesPort = FreePort();
        FakesUri = $"http://127.0.0.1:{fakesPort}";
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls(FakesUri);
        _fakes = builder.Build();
        _fakes.MapGet("/shopfloorinterfaceidentity/.well-known/openid-configuration", () => Results.Json(new Dictionary<string, object>
        {
            ["issuer"] = $"{FakesUri}/shopfloorinterfaceidentity",
            ["authorization_endpoint"] = $"{FakesUri}/shopfloorinterfaceidentity/connect/authorize",
            ["end_session_endpoint"] = $"{FakesUri}/shopfloorinterfaceidentity/connect/endsession",
            ["jwks_uri"] = $"{FakesUri}/shopfloorinterfaceidentity/.well-known/openid-configuration/jwks",
            ["response_types_supported"] = new[] { "id_token token" },
        }));
        // The tests never complete a sign-in, so an empty key set is enough for the discovery
        // document to load.
        _fakes.MapGet("/shopfloorinterfaceidentity/.well-known/openid-configuration/jwks", () => Results.Json(new { keys = Array.Empty<object>() }));
        _fakes.MapGet("/feed.xml", () => Results.Text(Feed, "application/rss+xml"));
        _fakes.MapGet("/plain-feed.xml", () => Results.Text(PlainFeed, "application/rss+xml"));
        // Endpoint routing prefers the literal routes above over this catch-all, whatever the
        // registration order. Every other path reaches Backend.
        _fakes.Map("/{**path}", Backend);
        await _fakes.StartAsync();

        var appPort = FreePort();
        AppUri = $"http://127.0.0.1:{appPort}";
        // These must be set before Program.Main builds its configuration; "__" separates sections
        // in environment variable names. They are process-wide, so they reach everything else in
        // this test process too.
        Environment.SetEnvironmentVariable("ApplicationConfiguration__BaseUri", AppUri + "/");
        Environment.SetEnvironmentVariable("ApplicationConfiguration__IdentityServerBaseUri", FakesUri);
        // The dots are escaped and the port is left open as \d+, because the app port is chosen at
        // run time. URIs outside /tools fall back to the brand's default theme.
        Environment.SetEnvironmentVariable("ApplicationConfiguration__UriThemes__0__UriPart", @"http://127\.0\.0\.1:\d+/tools");
        Environment.SetEnvironmentVariable("ApplicationConfiguration__UriThemes__0__Theme", "ProLog");
        // Main blocks while the app runs. A background thread lets the test process exit without
        // stopping it.
        new Thread(() => Eldatix.TorvaNia.ShopFloorInterface.Program.Main()) { IsBackground = true }.Start();

        // The loop polls for about 30 seconds: 300 tries 100 ms apart, plus the time of each
        // request. Connection errors are expected until the app listens.
        for (var i = 0; i < 300; i++)
        {
            try
            {
                if ((await Client.GetAsync(AppUri + "/health/check")).StatusCode == HttpStatusCode.OK)
                    return;
            }
            catch (HttpRequestException)
            {
            }
            await Task.Delay(100);
        }
        throw new TimeoutException("The shop-floor web app did not start.");
    }

    public async Task DisposeAsync() => await _fakes.DisposeAsync();

    private async Task Backend(HttpContext context)
    {
        var request = context.Request;
        // The query is unescaped so that tests can compare $filter text as written.
        BackendRequests.Enqueue((request.Method, request.Path + Uri.UnescapeDataString(request.QueryString.Value ?? ""), request.Headers["DeviceId"], request.Headers.Authorization));
        if (Unauthorized)
        {
            context.Response.StatusCode = 401;
            return;
        }
        // The cast gives null when $filter is absent, and comma-joined values when it is repeated.
        var filter = (string)request.Query["$filter"];
        // A filter matches only in the exact form Id eq '...', with quotes doubled as OData
        // escapes them. For example, the id O'Neil must come as Id eq 'O''Neil'. Any other filter
        // yields an empty value array.
        var body = request.Path.Value switch
        {
            "/StockDailyUse/DeviceViews" when filter != null =>
                Value(Devices.Where(x => filter == $"Id eq '{x.Key.Replace("'", "''")}'").Select(x => x.Value)),
            "/StockDailyUse/DeviceViews" => Value(Devices.Values),
            "/StockDailyUse/Settings/Get" => "{\"Language\":\"en\"}",
            "/StockDailyUse/ShopFloorPrivileges/Get" => "{\"CanPick\":true}",
            "/StockDailyUse/CustomFields/GetNewOrLegacy" => "[]",
            "/AccessoriesIntegration/Updates/UpdateAvailable" => "{\"IsUpdateAvailable\":true}",
            "/AccessControlDailyUse/UserSettings/Get" => UserSettings,
            "/StockDailyUse/StockLocations/LocationsForRecycleList" => "{\"@odata.context\":\"x\",\"Id\":\"recycle-1\"}",
            _ => null
        };
        // Paths not listed above are answered with 404, so an unexpected backend call shows up as
        // a not-found error in the app.
        if (body == null)
        {
            context.Response.StatusCode = 404;
            return;
        }
        context.Response.ContentType = "application/json";
        await context.Response.WriteAsync(body);
    }

    /// <summary>
    /// This wraps the rows as an OData collection. No rows give {"value":[]}.
    /// </summary>
    private static string Value(IEnumerable<string> rows) => "{\"value\":[" + string.Join(",", rows) + "]}";

    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// The item description is escaped HTML that the page renders as markup. The pubDate of 07 Dec
    /// 2026 shows as 2026-12-07 with the format yyyy-MM-dd.
    /// </summary>
    private const string Feed = """
        <?xml version="1.0" encoding="utf-8"?>
        <rss version="2.0">
          <channel>
            <title>Plant news</title>
            <description>News of the plant</description>
            <link>http://127.0.0.1/news</link>
            <item>
              <title>Line 3 restarted</title>
              <description>&lt;b&gt;Back&lt;/b&gt; online</description>
              <pubDate>Mon, 07 Dec 2026 08:00:00 GMT</pubDate>
              <author>ann@example.com</author>
              <link>http://127.0.0.1/news/1</link>
            </item>
          </channel>
        </rss>
        """;

    /// <summary>
    /// This feed has no channel description or link, and its item has no description, date or
    /// author.
    /// </summary>
    private const string PlainFeed = """
        <?xml version="1.0" encoding="utf-8"?>
        <rss version="2.0">
          <channel>
            <title>Plant notes</title>
            <item>
              <title>Shift change</title>
              <link>http://127.0.0.1/notes/1</link>
            </item>
          </channel>
        </rss>
        """;
}

/// <summary>
/// Every class in this collection shares the one fixture, and xUnit does not run them in parallel
/// with each other.
/// </summary>
[CollectionDefinition("ShopFloorWeb")]
public sealed class ShopFloorWebCollection : ICollectionFixture<ShopFloorWebFixture>
{
}
