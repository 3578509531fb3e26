// Stand-in for the Lantario TB_control program (not the real program): serves one cabinet on 127.0.0.1.
namespace TB_control
{
    using System;
    using System.Linq;
    using System.Net.Sockets;
    using System.Threading;
    using VendingMachines.Simulators;

    public static class Program
    {
        /// <summary>
        /// TB_control.exe port serial-number [position ...]. Without a cabinet to serve (as when the
        /// adapter starts it with no arguments) it exits at once.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("TB_control stand-in: usage TB_control.exe port serial-number [position ...]");
                return 2;
            }
            var port = int.Parse(args[0]);
            var simulator = new TbControlSimulator(port);
            simulator.AddCabinet(long.Parse(args[1]), 0, args.Skip(2).ToArray());
            try
            {
                simulator.Start();
            }
            catch (SocketException e)
            {
                Console.WriteLine($"TB_control: port {port} is in use ({e.Message}).");
                return 1;
            }
            using (simulator)
            {
                Console.WriteLine($"TB_control on 127.0.0.1:{port}. Ctrl+C stops.");
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
            return 0;
        }
    }
}
