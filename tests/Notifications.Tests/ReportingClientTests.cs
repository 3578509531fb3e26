using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Reporting.Client;
using Newtonsoft.Json.Linq;
using TestSupport;
using Xunit;

namespace Notifications.Tests
{
    /// <summary>
    /// 088's orders report query, answered by a reporting server stand-in on 127.0.0.1 (the server is in no part).
    /// In the module's collection: the client's method names 010's token provider factory, which Mono initializes when
    /// it compiles the method, so the module's on-premise settings must be in place before.
    /// </summary>
    [Collection("module")]
    public class ReportingClientTests
    {
        [Fact]
        public async Task OrderedItemsAreQueriedFromTheOrdersReport()
        {
            // Binding only /Reporting/ means the listener does not answer any other path.
            var port = CDModuleRunner.FreePort();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add($"http://127.0.0.1:{port}/Reporting/");
                listener.Start();
                // The client builds the report URL from the administration base URI, so it is
                // pointed at this listener.
                ConnectivitySettings.Instance.AdministrationBaseUri = $"http://127.0.0.1:{port}";
                string request = null;
                var serve = Task.Run(async () =>
                {
                    // Exactly one request is served.
                    var context = await listener.GetContextAsync();
                    // Method, path, Authorization, Accept-Language and body are joined with
                    // spaces. The body is later cut off at its first '{'.
                    using (var reader = new StreamReader(context.Request.InputStream)) request = context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " +
                        context.Request.Headers["Authorization"] + " " + context.Request.Headers["Accept-Language"] + " " + reader.ReadToEnd();
                    var bytes = Encoding.UTF8.GetBytes("[{\"ItemExternalId\":\"X-1\",\"TotalPrice\":12.5,\"Quantity\":3}]");
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                });

                using (var client = new OrdersDataSourcerClient("report-token"))
                {
                    var items = (await client.GetOrderedItemsAsync(new DateTimeOffset(2026, 1, 1, 0, 0, 0, TimeSpan.Zero))).ToList();
                    // Awaiting the server makes sure request has been assigned before it is read.
                    await serve;

                    Assert.StartsWith("POST /Reporting/reports/OrdersData/GetData Bearer report-token en-US ", request);
                    var body = JObject.Parse(request.Substring(request.IndexOf('{')));
                    Assert.Equal("Custom", (string)body["filters"]["OrderDate"][0]["key"]);
                    Assert.Equal(new JArray("Active", "Closed"), new JArray(body["filters"]["TranslatedOrderStatus.Value"].Select(f => f["value"])));
                    Assert.Equal("Sum", (string)body["aggregation"][1]["NextAggregationFunc"]);
                    Assert.Equal("X-1", items.Single().ItemExternalId);
                    // The JSON number 3 is read as the decimal quantity.
                    Assert.Equal(3m, items.Single().Quantity);
                }
            }
        }
    }
}
