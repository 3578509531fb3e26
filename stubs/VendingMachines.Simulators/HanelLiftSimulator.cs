// Stand-in for the Hanel lift controller (not the real device): answers the adapter's telegrams.
namespace VendingMachines.Simulators
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Request "*G{lift:3}{ap}:2301$U XR${seq}$macro={name}$PM1=..$...$" gets a status telegram
    /// "*G2301:{lift}{ap}$V XS${seq}$LSW_OK$" and, when the macro has run, a response telegram
    /// "*G2301:{lift}{ap}$V XA${seq}$ER=0&amp;L=..&amp;E=..[&amp;S=..&amp;T=..]$". Shelf moves (get_shelf,
    /// store_shelf) with PM14=1 also send an information telegram ER=1 (lift run started).
    /// </summary>
    public class HanelLiftSimulator : LineServer
    {
        public const int DefaultPort = 2200;

        public HanelLiftSimulator(int port = DefaultPort)
            : base(port, '\n')
        {
        }

        /// <summary>
        /// Shelf in the access point, 0 for none.
        /// </summary>
        public int ShelfInAccessPoint { get; set; }

        /// <summary>
        /// Hex shelf table of read_status (default: shelves 1-16).
        /// </summary>
        public string ShelfTable { get; set; } = "FFFF";

        /// <summary>
        /// Time a shelf move takes (ms).
        /// </summary>
        public int MoveDelayMs { get; set; } = 200;

        protected override void OnLine(string line, Writer writer)
        {
            var parts = line.TrimEnd('$').Split('$');
            if (parts.Length < 4 || !parts[0].StartsWith("*G") || parts[1] != "U XR")
            {
                return;
            }

            var address = parts[0].Substring(2, 4);
            var lift = short.Parse(address.Substring(0, 3));
            var ap = short.Parse(address.Substring(3));
            var seq = parts[2];
            var parameters = parts.Skip(3).Where(x => x.Contains("=")).ToDictionary(x => x.Substring(0, x.IndexOf('=')), x => x.Substring(x.IndexOf('=') + 1));
            parameters.TryGetValue("macro", out var macro);
            var header = $"*G2301:{address}";
            var er = $"ER=0&L={lift}&E={ap}";

            writer.Write($"{header}$V XS${seq}$LSW_OK$\r\n");
            switch (macro)
            {
                case "read_status":
                    writer.Write($"{header}$V XA${seq}${er}&S={ShelfInAccessPoint}&T={ShelfTable}$\r\n");
                    break;
                case "get_shelf":
                case "store_shelf":
                    var info = parameters.TryGetValue("PM14", out var pm14) && pm14 == "1";
                    if (info)
                    {
                        writer.Write($"{header}$V XI${seq}$ER=1&L={lift}&E={ap}$\r\n");
                    }
                    Later(MoveDelayMs, () =>
                    {
                        ShelfInAccessPoint = macro == "get_shelf" ? int.Parse(parameters["PM1"]) : 0;
                        writer.Write($"{header}$V XA${seq}${er}$\r\n");
                    });
                    break;
                default:
                    writer.Write($"{header}$V XA${seq}${er}$\r\n");
                    break;
            }
        }
    }
}
