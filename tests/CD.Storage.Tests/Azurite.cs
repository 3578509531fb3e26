using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace CD.Storage.Tests
{
    /// <summary>
    /// Starts the Azurite blob service (npm package azurite, installed into this test folder's
    /// node_modules) on 127.0.0.1 with in-memory storage.
    /// </summary>
    internal sealed class Azurite : IDisposable
    {
        private const string AccountKey = "Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==";
        private readonly Process _process;

        public Azurite()
        {
            var main = FindMain();
            if (main == null)
                throw new InvalidOperationException("Azurite is not installed: run 'npm install' in tests/CD.Storage.Tests.");

            var port = BlobServer.FreePort();
            _process = Process.Start(new ProcessStartInfo("node",
                $"\"{main}\" --blobHost 127.0.0.1 --blobPort {port} --inMemoryPersistence --extentMemoryLimit 64 --skipApiVersionCheck --loose --silent")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            _process.OutputDataReceived += (s, e) => { };
            _process.ErrorDataReceived += (s, e) => { };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();

            WaitForPort(port);
            ConnectionString = "DefaultEndpointsProtocol=http;AccountName=devstoreaccount1;AccountKey=" + AccountKey +
                               $";BlobEndpoint=http://127.0.0.1:{port}/devstoreaccount1;";
        }

        public string ConnectionString { get; }

        public void Dispose()
        {
            try { if (!_process.HasExited) _process.Kill(); } catch (InvalidOperationException) { }
            _process.Dispose();
        }

        private static string FindMain()
        {
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var main = Path.Combine(dir.FullName, "node_modules", "azurite", "dist", "src", "blob", "main.js");
                if (File.Exists(main)) return main;
            }
            return null;
        }

        private void WaitForPort(int port)
        {
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (true)
            {
                try
                {
                    using (var client = new TcpClient())
                    {
                        client.Connect("127.0.0.1", port);
                        return;
                    }
                }
                catch (SocketException)
                {
                    if (_process.HasExited || DateTime.UtcNow > deadline)
                        throw new InvalidOperationException("Azurite did not start on 127.0.0.1:" + port);
                    Thread.Sleep(200);
                }
            }
        }
    }
}
