using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AP.Tests
{
    public class EnvironmentTests
    {
        private static readonly string RepositoryRoot = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", ".."));

        /// <summary>
        /// Runs a copy of the shipped environment (with its own port and storage) in the EnvironmentHost,
        /// which starts the APStore module in a module host process, and talks to the store there.
        /// </summary>
        [Fact]
        public async Task Store_module_runs_in_the_environment_host()
        {
            var work = Path.Combine(Path.GetTempPath(), "apstore-env-" + Guid.NewGuid().ToString("N"));
            var platform = CopyPlatform(Path.Combine(work, "platform"));
            var uri = new Uri($"http://127.0.0.1:{FreePort()}/");
            var environment = CopyEnvironment(Path.Combine(work, "environment"), uri);
            var instanceId = Guid.NewGuid();

            var host = Process.Start(new ProcessStartInfo(Path.Combine(platform, "Eldatix.CD.Environment.HostApp.exe"),
                $"\"-Environment:{environment}\" -InstanceId:{instanceId}")
            {
                UseShellExecute = false,
                WorkingDirectory = work,
            });
            try
            {
                using (var http = new HttpClient { BaseAddress = uri, Timeout = TimeSpan.FromSeconds(10) })
                {
                    await WaitUntilServingAsync(http, host);

                    var package = TestPackages.Application("EnvApp", "3.0.0");
                    Assert.Equal(HttpStatusCode.Created, (await http.PutAsync("package/EnvApp.3.0.0.nupkg", new ByteArrayContent(package))).StatusCode);
                    var list = JArray.Parse(await http.GetStringAsync("packagemetadata"));
                    Assert.Equal("EnvApp.3.0.0.nupkg", (string)list.Single()["FileName"]);
                    Assert.Equal(package, await http.GetByteArrayAsync("package/EnvApp.3.0.0.nupkg"));
                }

                // The EnvironmentHost waits for its stop event, a marker file on Unix.
                File.WriteAllText(Path.Combine(Path.GetTempPath(), "CDEnvironmentStop-" + instanceId.ToString("N")), string.Empty);
                Assert.True(host.WaitForExit(60000));
            }
            finally
            {
                if (!host.HasExited)
                {
                    host.Kill();
                }
                else
                {
                    Directory.Delete(work, true);
                }
            }
        }

        private static async Task WaitUntilServingAsync(HttpClient http, Process host)
        {
            for (var attempt = 0; attempt < 120; attempt++)
            {
                Assert.False(host.HasExited, "The EnvironmentHost exited.");
                try
                {
                    if ((await http.GetAsync("packagemetadata")).IsSuccessStatusCode)
                    {
                        return;
                    }
                }
                catch (HttpRequestException)
                {
                }
                catch (TaskCanceledException)
                {
                }

                await Task.Delay(1000);
            }

            throw new TimeoutException("The store module did not start.");
        }

        /// <summary>The EnvironmentHost with its module hosts, and the storage service that Services.xml names.</summary>
        private static string CopyPlatform(string target)
        {
            CopyFiles(Path.Combine(RepositoryRoot, "src/Eldatix.CD.Environment.HostApp", "bin", "Debug"), target);
            CopyFiles(Path.Combine(RepositoryRoot, "src/Eldatix.CD.Storage.Runtime", "bin", "Debug"), target);
            if (!File.Exists(Path.Combine(target, "Services.xml")))
            {
                File.WriteAllText(Path.Combine(target, "Services.xml"), "<assemblies><add path=\"Eldatix.CD.Storage.Runtime.dll\" /></assemblies>");
            }

            return target;
        }

        private static string CopyEnvironment(string target, Uri uri)
        {
            var source = Path.Combine(RepositoryRoot, "environment");
            Directory.CreateDirectory(target);
            File.Copy(Path.Combine(source, "Environment.json"), Path.Combine(target, "Environment.json"));
            var module = Path.Combine(target, "Modules", "APStore");
            CopyFiles(Path.Combine(source, "Modules", "APStore"), module);
            CopyFiles(Path.Combine(source, "Modules", "APStore", "PackageRoot"), Path.Combine(module, "PackageRoot"));
            var config = Path.Combine(module, "PackageRoot", "Config");
            var settings = JObject.Parse(File.ReadAllText(Path.Combine(source, "Modules", "APStore", "PackageRoot", "Config", "Settings.json")));
            settings["uri"] = uri.ToString();
            Directory.CreateDirectory(config);
            File.WriteAllText(Path.Combine(config, "Settings.json"), settings.ToString());
            return target;
        }

        private static void CopyFiles(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (var file in Directory.GetFiles(source))
            {
                var destination = Path.Combine(target, Path.GetFileName(file));
                if (!File.Exists(destination))
                {
                    File.Copy(file, destination);
                }
            }
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
