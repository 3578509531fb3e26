// Stand-in for the Kardex JMIF interface (not the real device): answers the adapter's telegrams.
namespace VendingMachines.Simulators
{
    using System.Collections.Concurrent;

    /// <summary>
    /// Telegram "CODE|HOSTID|ADDR|TRAY|...|TICTEXT". CODE 0 moves the tray to the opening and answers
    /// "203|..." (tray arrived); unless AutoConfirm is off the operator then confirms on the machine
    /// ("0|HOSTID|ADDR|TRAY|..."). CODE 50 confirms ("0|..."), CODE 53 cancels ("107|..." for a
    /// waiting tray, else "108|..." nothing to cancel), CODE 61 is the alive message (echoed with 0).
    /// </summary>
    public class KardexSimulator : LineServer
    {
        public const int DefaultPort = 15008;

        private readonly ConcurrentDictionary<string, string> _waiting = new ConcurrentDictionary<string, string>();

        public KardexSimulator(int port = DefaultPort)
            : base(port, '\n')
        {
        }

        public bool AutoConfirm { get; set; } = true;

        /// <summary>
        /// Instead of confirming, the machine gives up waiting for the operator ("104|..." timeout).
        /// </summary>
        public bool OperatorTimesOut { get; set; }

        public int ConfirmDelayMs { get; set; } = 300;

        protected override void OnLine(string line, Writer writer)
        {
            var fields = line.Split('|');
            if (fields.Length < 4)
            {
                return;
            }

            var rest = line.Substring(line.IndexOf('|'));
            var key = $"|{fields[1]}|{fields[2]}|{fields[3]}";
            var address = fields[2];
            switch (fields[0])
            {
                case "0":
                    writer.Write($"203{rest}\r\n");
                    if (fields[3] != "0")
                    {
                        _waiting[address] = key;
                        if (AutoConfirm)
                        {
                            Later(ConfirmDelayMs, () =>
                            {
                                if (_waiting.TryRemove(address, out var waiting) && waiting == key)
                                {
                                    writer.Write(OperatorTimesOut ? $"104{key}|\r\n" : $"0{rest}\r\n");
                                }
                            });
                        }
                    }
                    break;
                case "50":
                    _waiting.TryRemove(address, out _);
                    writer.Write($"0{rest}\r\n");
                    break;
                case "53":
                    writer.Write(_waiting.TryRemove(address, out var pending) ? $"107{pending}|\r\n" : $"108{rest}\r\n");
                    break;
                default:
                    writer.Write($"0{rest}\r\n");
                    break;
            }
        }
    }
}
