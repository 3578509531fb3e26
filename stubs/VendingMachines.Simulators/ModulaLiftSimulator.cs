// Stand-in for the Modula lift (not the real device): answers the adapter's commands.
namespace VendingMachines.Simulators
{
    /// <summary>
    /// Command "{machine}{bay}|{id}|{COMMAND}|params". Every command is answered
    /// "{machine}{bay}|{id}|{COMMAND}|0"; STATUS adds the trays "|{pos1Pick}|0|{pos1Exe}|0|0".
    /// CALL brings the tray (machine-prefixed number) to position 1, RETURN takes it away.
    /// </summary>
    public class ModulaLiftSimulator : LineServer
    {
        public const int DefaultPort = 11000;

        public ModulaLiftSimulator(int port = DefaultPort)
            : base(port, '\n')
        {
        }

        /// <summary>
        /// Machine-prefixed tray at position 1 (1005 = tray 5 of machine 1), 0 for none.
        /// </summary>
        public int TrayAtPosition { get; set; }

        protected override void OnLine(string line, Writer writer)
        {
            var fields = line.Split('|');
            if (fields.Length < 3)
            {
                writer.Write("MISSING_ID\r\n");
                return;
            }

            var reply = $"{fields[0]}|{fields[1]}|{fields[2]}|0";
            switch (fields[2])
            {
                case "STATUS":
                    reply += $"|{TrayAtPosition}|0|{TrayAtPosition}|0|0";
                    break;
                case "CALL":
                    TrayAtPosition = int.Parse(fields[3]);
                    break;
                case "RETURN":
                    TrayAtPosition = 0;
                    break;
            }
            writer.Write(reply + "\r\n");
        }
    }
}
