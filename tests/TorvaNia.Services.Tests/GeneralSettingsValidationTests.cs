using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Infrastructure.Xml.Classes;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Settings.Services.Validation;
using Xunit;

namespace TorvaNia.Services.Tests
{
    public class GeneralSettingsValidationTests
    {
        [Fact]
        public void News_feed_address_must_answer_with_a_feed_before_general_settings_are_saved()
        {
            var port = FreePort();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                listener.Start();
                // Answers exactly one request, with HTML, so the address is reachable but does not
                // give a feed.
                var served = Task.Run(() =>
                {
                    var context = listener.GetContext();
                    var body = Encoding.UTF8.GetBytes("<html><body>not a feed</body></html>");
                    context.Response.ContentType = "text/html";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                });

                // The feed and time-zone checks return before the master data and base group checks.
                var validation = new GeneralSettingGroupValidationService(null, null, null, new RssFeedValidator());

                Assert.Equal("NewsFeedDataFormatIsInvalid",
                    validation.ValidateBeforeUpdate("g", new GeneralSettings { NewsFeedAddress = $"http://127.0.0.1:{port}/feed" }).Messages.Single().MessageKey);
                // Bounded, so a request that never arrives cannot hang the test.
                served.Wait(TimeSpan.FromSeconds(10));

                // A non-http scheme fails with its own key, not as unavailable.
                Assert.Equal("InvalidNewsFeedAddress",
                    validation.ValidateBeforeUpdate("g", new GeneralSettings { NewsFeedAddress = "ftp://127.0.0.1/feed" }).Messages.Single().MessageKey);
                // A fresh free port has no listener, so the request cannot connect.
                Assert.Equal("NewsFeedNotAvailable",
                    validation.ValidateBeforeUpdate("g", new GeneralSettings { NewsFeedAddress = $"http://127.0.0.1:{FreePort()}/feed" }).Messages.Single().MessageKey);
                Assert.Equal("TimeZoneIsInvalid",
                    validation.ValidateBeforeUpdate("g", new GeneralSettings { TimeZoneInfo = "No/SuchZone" }).Messages.Single().MessageKey);
            }
        }

        /// <summary>
        /// Port 0 lets the system pick a free port; it is released again before returning, so the
        /// caller can bind it.
        /// </summary>
        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
