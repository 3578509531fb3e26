using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using TorvaNia.Installer;
using TorvaNia.Installer.Common.Proxy;
using Xunit;

namespace Installer.Tests
{
    /// <summary>
    /// The install-settings screen's customer check and mail settings fetch against a token endpoint and the portal API on 127.0.0.1.
    /// </summary>
    public class RemoteCustomerCheckTests : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _baseUri;
        private readonly List<string> _tokenRequests = new List<string>();

        public RemoteCustomerCheckTests()
        {
            // HttpListener needs a fixed port in its prefix. A TCP listener on port 0 gets a free
            // one from the system, then releases it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _baseUri = $"http://127.0.0.1:{port}";
            _listener.Prefixes.Add(_baseUri + "/");
            _listener.Start();
            // Serve runs in the background for the lifetime of the test. Dispose stops it by
            // stopping the listener.
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch { return; }

                var request = context.Request;
                var status = 200;
                string body;
                if (request.Url.AbsolutePath == "/adminportalidentity/connect/token")
                {
                    var form = new StreamReader(request.InputStream).ReadToEnd();
                    // Serve runs on another thread than the test that reads this list, hence the
                    // lock. The query and the form are both kept because the check sends values in
                    // each.
                    lock (_tokenRequests) { _tokenRequests.Add(request.Url.Query + " " + form); }
                    // A token is issued only for the secret s3cret with one of the two scopes.
                    // Anything else gets 400 invalid_client.
                    var valid = form.Contains("client_secret=s3cret") && (form.Contains("scope=synchronization_api") || form.Contains("scope=admin_portal_api"));
                    status = valid ? 200 : 400;
                    body = valid ? "{\"access_token\":\"tok\",\"token_type\":\"Bearer\",\"expires_in\":3600}" : "{\"error\":\"invalid_client\"}";
                }
                else if (request.Url.AbsolutePath == "/Synchronization/Synchronization/VerifyDeviceForInstaller"
                         && request.Headers["Authorization"] == "Bearer tok")
                {
                    // Only device dev1 of customer 42 is known. Its body is the JSON string
                    // "ACME", which becomes the short name.
                    var known = request.QueryString["customerId"] == "42" && request.QueryString["deviceId"] == "dev1";
                    status = known ? 200 : 404;
                    body = known ? "\"ACME\"" : "";
                }
                else if (request.Url.AbsolutePath == "/Administration/System/EmailSettings" && request.Headers["Authorization"] == "Bearer tok")
                {
                    body = "{\"ServerAddress\":\"smtp.local\",\"PortNo\":\"25\",\"SenderAddress\":\"noreply@local\",\"NeutralSupportEmail\":\"help@local\"}";
                }
                else
                {
                    status = 401;
                    body = "";
                }

                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private bool IsValidCustomer(string secret, string deviceId, string customerId, ref string shortName)
        {
            // The class is found by name through reflection. GetMethod without binding flags finds
            // only public methods, and Invoke with a null target needs a static one.
            var method = typeof(AdminSmtpSettings).Assembly.GetType("TorvaNia.Installer.MainSettingsValidation")
                .GetMethod("IsValidCustomer");
            // The portal URI ends in a slash here. The value at index 6 is passed by ref, and
            // Invoke writes it back into the array.
            var args = new object[] { secret, deviceId, customerId, "TorvaNia", _baseUri + "/", null, shortName };
            var result = (bool)method.Invoke(null, args);
            shortName = (string)args[6];
            return result;
        }

        [Fact]
        public void Known_device_of_customer_gives_customer_short_name()
        {
            var shortName = string.Empty;

            Assert.True(IsValidCustomer("s3cret", "dev1", "42", ref shortName));
            Assert.Equal("ACME", shortName);
            Assert.Contains("customerSecret=s3cret&customerId=42&brandId=TorvaNia", _tokenRequests[0]);
            Assert.Contains("client_id=synchronization_client", _tokenRequests[0]);
        }

        [Fact]
        public void Wrong_secret_or_unknown_device_fails_the_check()
        {
            var shortName = "before";

            Assert.False(IsValidCustomer("wrong", "dev1", "42", ref shortName));
            Assert.False(IsValidCustomer("s3cret", "dev2", "42", ref shortName));
            Assert.False(IsValidCustomer(" ", "dev1", "42", ref shortName));
            // Failing checks leave the short name as it was.
            Assert.Equal("before", shortName);
        }

        [Fact]
        public void Mail_settings_are_read_from_the_portal()
        {
            var method = typeof(AdminSmtpSettings).Assembly.GetType("TorvaNia.Installer.MainSettingsValidation").GetMethod("GetSmtpSettings");
            // The URI has no trailing slash here. The settings come back through the out argument
            // at index 5.
            var args = new object[] { "s3cret", "42", "TorvaNia", _baseUri, null, null };

            Assert.True((bool)method.Invoke(null, args));
            var settings = (AdminSmtpSettings)args[5];
            Assert.Equal("smtp.local", settings.ServerAddress);
            Assert.Equal("help@local", settings.NeutralSupportEmail);
        }

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
        }
    }
}
