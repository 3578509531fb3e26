// Stand-in for the vending devices (not the real devices): runs every simulator on 127.0.0.1.
namespace VendingMachines.Simulators
{
    using System;
    using System.Threading;

    public static class Program
    {
        public static void Main(string[] args)
        {
            using (new HanelLiftSimulator().Start())
            using (new AutoCribSimulator().Start())
            using (new KardexSimulator().Start())
            using (new ModulaLiftSimulator().Start())
            using (new MphAvc100Simulator().Start())
            using (new ApexSimulator().Start())
            {
                Console.WriteLine($"Simulators on 127.0.0.1: Hanel {HanelLiftSimulator.DefaultPort}, AutoCrib {AutoCribSimulator.DefaultPort}, Kardex {KardexSimulator.DefaultPort}, Modula {ModulaLiftSimulator.DefaultPort}, MPH AVC-100 http {MphAvc100Simulator.DefaultPort}, Apex API http {ApexSimulator.DefaultPort}. Ctrl+C stops.");
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
        }
    }
}
