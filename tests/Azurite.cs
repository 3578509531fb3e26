using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace TestSupport
{
    /// <summary>
    /// Azurite (tests/package.json, installed by npm into tests/node_modules) on 127.0.0.1, in memory, on free ports.
    /// Shared by the storage, foundation and logging tests.
    /// </summary>
    public sealed class Azurite : IDisposable
    {
        private const string Key = "Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==";
        private readonly Process _process;

        public Azurite()
        {
            int blob = FreePort(), queue = FreePort(), table = FreePort();
            _process = Process.Start(new ProcessStartInfo("node",
                $"\"{FindScript()}\" --silent --inMemoryPersistence --skipApiVersionCheck --loose --blobHost 127.0.0.1 --blobPort {blob} --queueHost 127.0.0.1 --queuePort {queue} --tableHost 127.0.0.1 --tablePort {table}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            _process.OutputDataReceived += (s, e) => { };
            _process.ErrorDataReceived += (s, e) => { };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            WaitForPort(blob);
            WaitForPort(table);
            WaitForPort(queue);

            ConnectionString = "DefaultEndpointsProtocol=http;AccountName=devstoreaccount1;AccountKey=" + Key +
                               $";BlobEndpoint=http://127.0.0.1:{blob}/devstoreaccount1" +
                               $";QueueEndpoint=http://127.0.0.1:{queue}/devstoreaccount1" +
                               $";TableEndpoint=http://127.0.0.1:{table}/devstoreaccount1;";
        }

        public string ConnectionString { get; }

        public void Dispose()
        {
            try
            {
                _process.Kill();
            }
            catch (InvalidOperationException)
            {
            }
            _process.Dispose();
        }

        private static string FindScript()
        {
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var script = Path.Combine(dir.FullName, "node_modules", "azurite", "dist", "src", "azurite.js");
                if (File.Exists(script))
                {
                    return script;
                }
            }
            throw new InvalidOperationException("Azurite is not installed: run npm install in tests.");
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private void WaitForPort(int port)
        {
            var until = DateTime.UtcNow.AddSeconds(30);
            while (DateTime.UtcNow < until)
            {
                if (_process.HasExited)
                {
                    throw new InvalidOperationException("Azurite exited with code " + _process.ExitCode);
                }
                try
                {
                    using (var client = new TcpClient())
                    {
                        client.Connect(IPAddress.Loopback, port);
                        return;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(200);
                }
            }
            throw new TimeoutException("Azurite did not start on port " + port);
        }
    }

    [CollectionDefinition("Azurite")]
    public class AzuriteCollection : ICollectionFixture<Azurite>
    {
    }
}
