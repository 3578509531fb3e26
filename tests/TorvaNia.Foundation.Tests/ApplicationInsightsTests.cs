using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Claims;
using Eldatix.TorvaNia.Application.Owin;
using Eldatix.TorvaNia.Security;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.Owin.Hosting;
using Owin;
using Xunit;

namespace TorvaNia.Foundation.Tests
{
    public class ApplicationInsightsTests
    {
        /// <summary>
        /// Keeps every sent item in memory so the test can inspect the telemetry. Flush has nothing
        /// to push.
        /// </summary>
        private sealed class CapturingChannel : ITelemetryChannel
        {
            public readonly ConcurrentQueue<ITelemetry> Items = new ConcurrentQueue<ITelemetry>();
            public bool? DeveloperMode { get; set; }
            public string EndpointAddress { get; set; }
            public void Send(ITelemetry item) => Items.Enqueue(item);
            public void Flush() { }
            public void Dispose() { }
        }

        /// <summary>
        /// Port 0 lets the OS pick a free port. It is released before WebApp.Start binds it, so
        /// another process could take it in between.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void OwinMiddlewareRecordsIncomingRequestsWithTheCustomer()
        {
            TestSettings.Use("{ \"ApplicationInsights\": { \"Key\": \"00000000-0000-0000-0000-000000000001\", \"TrackIncomingRequests\": true } }");
            var channel = new CapturingChannel();
            // This replaces the channel on the process-wide active configuration, so telemetry
            // from any code in the process lands here from now on.
            TelemetryConfiguration.Active.TelemetryChannel = channel;

            var url = $"http://127.0.0.1:{FreePort()}/";
            using (WebApp.Start(url, app =>
            {
                // The user is set before the Application Insights middleware runs, so that
                // middleware already sees the customer and user claims it copies into the request
                // properties.
                app.Use((context, next) =>
                {
                    context.Request.User = new ClaimsPrincipal(new ClaimsIdentity(new[]
                    {
                        new Claim(Claims.CustomerId, "42"),
                        new Claim(Claims.UserName, "anna")
                    }, "test"));
                    return next();
                });
                app.UseApplicationInsights();
                app.Run(context =>
                {
                    // A 404 path lets the test check that a non-success status is recorded with
                    // Success false.
                    context.Response.StatusCode = context.Request.Path.Value == "/missing" ? 404 : 200;
                    return System.Threading.Tasks.Task.CompletedTask;
                });
            }))
            using (var client = new HttpClient())
            {
                // Blocking on Result makes both requests finish before the captured telemetry is
                // read.
                Assert.Equal(HttpStatusCode.OK, client.GetAsync(url + "items?top=1").Result.StatusCode);
                Assert.Equal(HttpStatusCode.NotFound, client.GetAsync(url + "missing").Result.StatusCode);
            }

            // Only request items are counted. The channel may also hold other telemetry types.
            var requests = channel.Items.OfType<RequestTelemetry>().ToArray();
            Assert.Equal(2, requests.Length);
            var ok = requests.Single(x => x.ResponseCode == "200");
            Assert.True(ok.Success);
            Assert.Equal("42", ok.Properties["x-selvovel-customer_id"]);
            Assert.Equal("anna", ok.Properties["x-selvovel-user_name"]);
            Assert.False(requests.Single(x => x.ResponseCode == "404").Success);
        }

        [Fact]
        public void OwinMiddlewareRecordsARequestThatThrowsAsFailed()
        {
            TestSettings.Use("{ \"ApplicationInsights\": { \"Key\": \"00000000-0000-0000-0000-000000000001\", \"TrackIncomingRequests\": true } }");
            var channel = new CapturingChannel();
            TelemetryConfiguration.Active.TelemetryChannel = channel;

            var url = $"http://127.0.0.1:{FreePort()}/";
            using (WebApp.Start(url, app =>
            {
                // Registered ahead of the throwing handler so it wraps it and still records the
                // request.
                app.UseApplicationInsights();
                // Throws while the response status code is still the default 200.
                app.Run(context => throw new InvalidOperationException("broken"));
            }))
            using (var client = new HttpClient())
            {
                Assert.Equal(HttpStatusCode.InternalServerError, client.GetAsync(url + "broken").Result.StatusCode);
            }

            // The server answered 500, and the request is recorded as failed even though the
            // status code was 200 when the handler threw.
            Assert.False(channel.Items.OfType<RequestTelemetry>().Single().Success);
        }
    }
}
