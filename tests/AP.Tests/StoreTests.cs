using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Eldatix.CD.Module.Context;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AP.Tests
{
    public class StoreTests
    {
        [Fact]
        public async Task Store_serves_packages_manifests_installer_and_tracking()
        {
            using (var http = new HttpClient { BaseAddress = StoreServer.Shared.Uri })
            {
                var package = TestPackages.Application("TestApp", "1.0.0");
                var put = await http.PutAsync("package/TestApp.1.0.0.nupkg", new ByteArrayContent(package));
                Assert.Equal(HttpStatusCode.Created, put.StatusCode);

                var list = JArray.Parse(await http.GetStringAsync("packagemetadata"));
                Assert.Contains(list, x => (string)x["FileName"] == "TestApp.1.0.0.nupkg");
                var found = JObject.Parse(await http.GetStringAsync("packagemetadata/find/TestApp"));
                Assert.Equal("1.0.0", (string)found["VersionString"]);
                var manifest = JObject.Parse(await http.GetStringAsync("manifest/application/TestApp/1.0.0"));
                Assert.Equal("TestApp", (string)manifest["Id"]);
                Assert.Equal(package, await http.GetByteArrayAsync("package/TestApp.1.0.0.nupkg"));

                Assert.Equal(HttpStatusCode.Created, (await http.PutAsync("installer/Setup.exe", new ByteArrayContent(new byte[] { 1, 2, 3 }))).StatusCode);
                var installer = JObject.Parse(await http.GetStringAsync("installer/metadata"));
                Assert.Equal("Setup.exe", (string)installer["FileName"]);

                var summary = new StringContent("{\"Result\":\"Success\",\"Applications\":[{\"ApplicationId\":\"TestApp\",\"Action\":\"Install\",\"NewVersion\":\"1.0.0\"}]}", System.Text.Encoding.UTF8, "application/json");
                Assert.Equal(HttpStatusCode.OK, (await http.PostAsync("tracking/installationsummary", summary)).StatusCode);

                Assert.Equal(HttpStatusCode.OK, (await http.DeleteAsync("package/TestApp.1.0.0.nupkg")).StatusCode);
                Assert.Equal(HttpStatusCode.NotFound, (await http.GetAsync("package/TestApp.1.0.0.nupkg")).StatusCode);
                Assert.Equal(HttpStatusCode.NotFound, (await http.GetAsync("packagemetadata/find/TestApp")).StatusCode);
            }
        }

        [Fact]
        public async Task Latest_applications_follow_publish_and_unpublish()
        {
            using (var http = new HttpClient { BaseAddress = StoreServer.Shared.Uri })
            {
                foreach (var version in new[] { "1.0.0", "1.1.0" })
                {
                    await http.PutAsync($"package/PubApp.{version}.nupkg", new ByteArrayContent(TestPackages.Application("PubApp", version)));
                }

                async Task<string[]> Latest() => JArray.Parse(await http.GetStringAsync("packagemetadata/applications/latest"))
                    .Where(x => (string)x["Id"] == "PubApp").Select(x => (string)x["VersionString"]).ToArray();

                // Nothing is published until asked for.
                Assert.Empty(await Latest());

                Assert.Equal(HttpStatusCode.OK, (await Patch(http, "packagemetadata/publish/PubApp.1.0.0.nupkg")).StatusCode);
                Assert.Equal(new[] { "1.0.0" }, await Latest());

                // The highest published version is the latest.
                Assert.Equal(HttpStatusCode.OK, (await Patch(http, "packagemetadata/publish/PubApp/1.1.0")).StatusCode);
                Assert.Equal(new[] { "1.1.0" }, await Latest());

                // Unpublishing it falls back to the next published version.
                Assert.Equal(HttpStatusCode.OK, (await Patch(http, "packagemetadata/unpublish/PubApp/1.1.0")).StatusCode);
                Assert.Equal(new[] { "1.0.0" }, await Latest());

                Assert.Equal(HttpStatusCode.NotFound, (await Patch(http, "packagemetadata/publish/Missing.1.0.0.nupkg")).StatusCode);
            }
        }

        private static Task<HttpResponseMessage> Patch(HttpClient http, string uri) => http.SendAsync(new HttpRequestMessage(new HttpMethod("PATCH"), uri));
    }

    /// <summary>
    /// Turns on the module's requireToken setting for the shared store, so it runs alone.
    /// </summary>
    [CollectionDefinition(nameof(StoreRequiringTokenTests), DisableParallelization = true)]
    [Collection(nameof(StoreRequiringTokenTests))]
    public class StoreRequiringTokenTests
    {
        [Fact]
        public async Task Publish_and_unpublish_without_a_token_are_refused_like_put()
        {
            var context = Activator.CreateInstance(typeof(CDModuleContext), BindingFlags.Instance | BindingFlags.NonPublic, null,
                new object[] { new Dictionary<string, string> { ["requireToken"] = "true" }, "<ModuleManifest />" }, null);
            var current = typeof(CDModuleContext).GetProperty(nameof(CDModuleContext.Current));
            current.SetValue(null, context);
            try
            {
                using (var http = new HttpClient { BaseAddress = StoreServer.Shared.Uri })
                {
                    Assert.Equal(HttpStatusCode.Unauthorized, (await http.PutAsync("package/TokenApp.1.0.0.nupkg", new ByteArrayContent(TestPackages.Application("TokenApp", "1.0.0")))).StatusCode);
                    foreach (var uri in new[] { "packagemetadata/publish/TokenApp.1.0.0.nupkg", "packagemetadata/unpublish/TokenApp/1.0.0" })
                    {
                        Assert.Equal(HttpStatusCode.Unauthorized, (await http.SendAsync(new HttpRequestMessage(new HttpMethod("PATCH"), uri))).StatusCode);
                    }
                }
            }
            finally
            {
                current.SetValue(null, null);
            }
        }
    }
}
