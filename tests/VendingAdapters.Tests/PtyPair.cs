using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace VendingAdapters.Tests
{
    /// <summary>
    /// A socat pseudo-terminal pair standing in for the serial cable between an adapter and its device. Under Mono a port
    /// name is a file name, so the adapter's "COMn" is a link in the working directory to one end; the device simulator
    /// opens the other end (DevicePath). Mono opens a pseudo-terminal as a serial port only with the modem-line stand-in
    /// (stubs/PtyModemLines) preloaded, as .ci/run does.
    /// </summary>
    internal sealed class PtyPair : IDisposable
    {
        private readonly Process _socat;

        public PtyPair(short comPort)
        {
            var portPath = Path.Combine(Environment.CurrentDirectory, "COM" + comPort);
            DevicePath = Path.Combine(Path.GetTempPath(), "vending-device-" + Guid.NewGuid().ToString("N"));
            File.Delete(portPath);
            _socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={portPath} pty,raw,echo=0,link={DevicePath}") { UseShellExecute = false });
            for (var i = 0; i < 100 && !(File.Exists(portPath) && File.Exists(DevicePath)); i++)
            {
                Thread.Sleep(50);
            }
        }

        public string DevicePath { get; }

        public void Dispose()
        {
            if (!_socat.HasExited)
            {
                _socat.Kill();
            }

            _socat.WaitForExit(5000);
            _socat.Dispose();
        }
    }
}
