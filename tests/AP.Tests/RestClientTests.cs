using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Eldatix.AP.RESTClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AP.Tests
{
    public class RestClientTests
    {
        [Fact]
        public async Task Rest_client_uploads_lists_downloads_and_reports_failures_of_the_store()
        {
            // The store is shared with other tests, so this test uses its own package id, RestApp,
            // and checks the listing with Contains.
            using (var client = new RESTClient(StoreServer.Shared.Uri))
            {
                var package = TestPackages.Application("RestApp", "2.0.0");
                // The package is written into the stream the client returns. The listing below is
                // read only after that stream is disposed.
                using (var upload = await client.WriteStreamThrowUnsuccessfulAsync("package/RestApp.2.0.0.nupkg", HttpMethod.Put))
                {
                    upload.Write(package, 0, package.Length);
                }

                var list = await client.ReadObjectAsync<List<JObject>>("packagemetadata", HttpMethod.Get);
                Assert.Contains(list.Object, x => (string)x["FileName"] == "RestApp.2.0.0.nupkg");

                var download = await client.ReadStreamAsync("package/RestApp.2.0.0.nupkg", HttpMethod.Get);
                var bytes = new MemoryStream();
                download.Stream.CopyTo(bytes);
                Assert.Equal(package, bytes.ToArray());
                Assert.NotNull(download.ETag);

                // A missing package makes the HEAD check return false, while the failing PATCH
                // throws a RESTException that carries the 404.
                Assert.False(await client.IfExistsAsync("package/Missing.1.0.0.nupkg", HttpMethod.Head));
                var error = await Assert.ThrowsAsync<RESTException>(() => client.SendThrowUnsuccessfulAsync("packagemetadata/publish/Missing.1.0.0.nupkg", new HttpMethod("PATCH"), content: null));
                Assert.Equal(HttpStatusCode.NotFound, error.HttpStatusCode);
            }
        }

        [Fact]
        public async Task Writing_a_stream_to_an_unreachable_store_reports_the_failure()
        {
            // Nothing is expected to listen on port 1 of the loopback address.
            using (var client = new RESTClient(new Uri("http://127.0.0.1:1/")))
            {
                var write = client.WriteStreamThrowUnsuccessfulAsync("package/RestApp.2.0.0.nupkg", HttpMethod.Put);
                // The 30 second bound makes a hanging write fail the test instead of blocking it.
                // Assert.Same checks that the write finished first.
                Assert.Same(write, await Task.WhenAny(write, Task.Delay(TimeSpan.FromSeconds(30))));
                await Assert.ThrowsAsync<HttpRequestException>(() => write);
            }
        }
    }
}
