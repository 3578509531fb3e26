// Stand-in for an AutoCrib VX1000 / AutoLocker FX (not the real device): answers the adapter's commands.
namespace VendingMachines.Simulators
{
    /// <summary>
    /// Commands end with CR. RCS answers "RCS-CC" (calibrated), RDS the door ("RDS-DC-OK" / "RDS-DO-OK"),
    /// FET "FET ...-OK" then "MC", LON "DO" and the operator opens the door and closes it again, LOF and
    /// the rest "-OK".
    /// </summary>
    public class AutoCribSimulator : LineServer
    {
        public const int DefaultPort = 10001;

        public AutoCribSimulator(int port = DefaultPort)
            : base(port, '\r')
        {
        }

        public bool DoorOpen { get; set; }

        /// <summary>
        /// When the operator opens the door after LON, and how long it stays open (ms).
        /// </summary>
        public int OpenAfterMs { get; set; } = 300;

        public int OpenForMs { get; set; } = 1500;

        protected override void OnLine(string line, Writer writer)
        {
            var command = line.Split(' ')[0];
            switch (command)
            {
                case "RCS":
                    writer.Write("RCS-CC\r\n");
                    break;
                case "RDS":
                    writer.Write(DoorOpen ? "RDS-DO-OK\r\n" : "RDS-DC-OK\r\n");
                    break;
                case "FET":
                    writer.Write($"{line}-OK\r\nMC\r\n");
                    break;
                case "RSA":
                    writer.Write("RSA\r\nL c1\r\nS1 c1\r\nB c1\r\n");
                    break;
                case "LON":
                    writer.Write("DO\r\n");
                    Later(OpenAfterMs, () => DoorOpen = true);
                    Later(OpenAfterMs + OpenForMs, () => DoorOpen = false);
                    break;
                default:
                    writer.Write($"{command}-OK\r\n");
                    break;
            }
        }
    }
}
