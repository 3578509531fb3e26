using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using TorvaNia.Installer.Common;
using TorvaNia.Installer.Common.Settings;
using TorvaNia.Installer.Common.Time;
using Xunit;

namespace Installer.Tests
{
    public class InstallerCommonTests
    {
        [Fact]
        public void ComposeConnectionString_builds_sql_or_windows_authentication()
        {
            Assert.Equal("Data Source=db01,1433;Initial Catalog=Supply;User ID=sa;Password=pw; MultipleActiveResultSets=True;Encrypt=Yes;TrustServerCertificate=Yes;",
                SqlServerHelper.ComposeConnectionString(" db01 ", "1433", "Supply", "sa", "pw", true, true));
            Assert.Equal("Data Source=db01;Integrated Security=True; MultipleActiveResultSets=True;",
                SqlServerHelper.ComposeConnectionString("db01", "", "", "", "ignored", false, false));
        }

        [Fact]
        public void ValidateConnection_rejects_blank_string_and_string_without_mars()
        {
            var error = string.Empty;
            Assert.False(SqlServerHelper.ValidateConnection(" ", ref error));
            Assert.Equal("Missing SQL Server connection string", error);

            Assert.False(SqlServerHelper.ValidateConnection("Data Source=db01;Integrated Security=True", ref error));
            Assert.Equal("MultipleActiveResultSets has to be allowed", error);
        }

        [Fact]
        public void ParseLicenceFile_refuses_licence_without_signature_key()
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, "{\"Data\":\"e30=\",\"Signature\":\"AA==\"}");

            var license = CommonHelper.ParseLicenceFile(path, out var error);

            Assert.Null(license);
            Assert.Contains("signature key", error);
        }

        [Fact]
        public async Task GetNetworkTime_reads_transmit_timestamp_of_ntp_reply()
        {
            using (var server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                var endPoint = (IPEndPoint)server.Client.LocalEndPoint;
                var serverTask = Task.Run(async () =>
                {
                    var request = await server.ReceiveAsync();
                    var reply = new byte[48];
                    // 2020-01-01 00:00:00 UTC is 3786825600 s after 1900; fraction 0x80000000 = 500 ms.
                    var seconds = BitConverter.GetBytes(3786825600u);
                    Array.Reverse(seconds);
                    Array.Copy(seconds, 0, reply, 40, 4);
                    reply[44] = 0x80;
                    await server.SendAsync(reply, reply.Length, request.RemoteEndPoint);
                });

                var time = NtpClient.GetNetworkTime(endPoint);
                await serverTask;

                var utc = new DateTime(2020, 1, 1, 0, 0, 0, 500);
                Assert.Equal(utc + TimeZone.CurrentTimeZone.GetUtcOffset(utc), time);
            }
        }

        [Fact]
        public async Task GetNetworkTime_throws_when_the_server_does_not_answer()
        {
            using (var server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                var call = Task.Run(() => NtpClient.GetNetworkTime((IPEndPoint)server.Client.LocalEndPoint));

                Assert.Same(call, await Task.WhenAny(call, Task.Delay(TimeSpan.FromSeconds(20))));
                await Assert.ThrowsAsync<SocketException>(() => call);
            }
        }

        [Fact]
        public void UpdateSemaphore_writes_both_flags_into_package_settings_of_install_root()
        {
            // The install root comes from HKLM\SOFTWARE\BrameNia\1.0 (Mono keeps HKLM under MONO_REGISTRY_PATH).
            var registry = Path.Combine(Path.GetTempPath(), "reg-" + Path.GetRandomFileName());
            var root = Path.Combine(Path.GetTempPath(), "root-" + Path.GetRandomFileName());
            Directory.CreateDirectory(root);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
            using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\BrameNia\1.0"))
            {
                key.SetValue("InstallRoot", root);
            }

            File.WriteAllText(Path.Combine(root, "package-settings.json"), "{\"AllowSqlPackage\":\"False\",\"Other\":\"x\"}");
            PackageSettings.UpdateSemaphore(true, false);

            Assert.Equal("{\"AllowSqlPackage\":\"True\",\"AllowMongoDbPackage\":\"False\"}", File.ReadAllText(Path.Combine(root, "package-settings.json")));
        }
    }
}
