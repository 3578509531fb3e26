// Stand-in for the Lantario ASK control program ASK_askcontrol.exe (not the real program).
namespace Lantario.AskControl
{
    using System;
    using System.IO;
    using System.Net.Sockets;
    using System.Threading;
    using VendingMachines.Simulators;

    public static class Program
    {
        /// <summary>
        /// Serves the control protocol on 127.0.0.1 (port from the first argument, else the
        /// default). Like the real program it runs once: when the port is already served it ends.
        /// Its layout database ASK_askcontrol.mdb is beside it, and a search writes the location file
        /// (the second argument, else data/location{box}.csv beside it).
        /// It stops on Ctrl+C or, on Unix, when the program that started it has ended.
        /// </summary>
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : AskControlSimulator.DefaultPort;
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            var control = new AskControlSimulator(port, args.Length > 1 ? args[1] : Path.Combine(folder, "data", "location{0}.csv"));
            try
            {
                control.Start();
            }
            catch (SocketException)
            {
                return;
            }

            Directory.CreateDirectory(Path.Combine(folder, "data"));
            File.AppendAllText(Path.Combine(folder, "ASK_askcontrol.mdb"), string.Empty);

            using (control)
            {
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                var parent = Environment.OSVersion.Platform == PlatformID.Unix ? File.ReadAllText("/proc/self/stat").Split(')')[1].Trim().Split(' ')[1] : null;
                while (!stop.WaitOne(1000))
                {
                    if (parent != null && !Directory.Exists("/proc/" + parent))
                    {
                        return;
                    }
                }
            }
        }
    }
}
