// Stand-in for the Signifi toolbox controller (not the real device): the device end of the serial line, written from the
// adapter's own command building and report parsing (part 086).
namespace VendingMachines.Simulators
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// 9600 8N1, ASCII. Commands and reports are frames "%...\n"; a command is two letters, then its values separated by
    /// commas (cabinet, drawer address, compartment such as "A3"). Answers:
    /// TI "%IRti{uid hex}"; TR0 "%RRtr0,{version}"; TS "%IRtd{cabinets},{drawers}" and per cabinet
    /// "%IRtg{cabinet},0,8,{count},{addresses...}"; and per drawer: DR "%RRdr{c},{a},118,{version}",
    /// CC "%IRcc{c},{a},8x7,{count},{one hex bit mask a row A..H, bit 0 column 1}", DO (the latch lets go and the drawer
    /// springs fully open) and DS "%IRds{c},{a},{O|C}", CO "%IRcs{c},{a},{pos},O" (the compartment's lid opens; while the
    /// drawer is shut "%IRcw{c},{a},{pos}") and CS "%IRcs{c},{a},{pos},{O|C}". A drawer that is not fitted answers
    /// "%FRdp{c},{a}", a compartment that is not fitted "%FRcp{c},{a},{pos}". Other commands go unanswered.
    /// </summary>
    public sealed class SignifiToolboxSimulator : SerialLine
    {
        private readonly uint _uid;
        private readonly object _sync = new object();
        private readonly StringBuilder _text = new StringBuilder();
        private readonly List<string> _commands = new List<string>();
        private readonly SortedDictionary<string, HashSet<string>> _drawers = new SortedDictionary<string, HashSet<string>>();
        private readonly HashSet<string> _open = new HashSet<string>();

        public SignifiToolboxSimulator(string devicePath, uint uid = 0x1A2B)
            : base(devicePath, 20)
        {
            _uid = uid;
            Open();
        }

        /// <summary>
        /// Every command received, without its frame marks ("DO1,2"), in order.
        /// </summary>
        public string[] Commands
        {
            get { lock (_sync) return _commands.ToArray(); }
        }

        /// <summary>
        /// Fits a drawer at the cabinet's address with the given compartments ("A1", "B3"; none: the drawer opens as a whole).
        /// </summary>
        public SignifiToolboxSimulator AddDrawer(short cabinet, short address, params string[] compartments)
        {
            lock (_sync) _drawers[$"{cabinet},{address}"] = new HashSet<string>(compartments);
            return this;
        }

        public bool IsDrawerOpen(short cabinet, short address)
        {
            lock (_sync) return _open.Contains($"{cabinet},{address}");
        }

        public bool IsCompartmentOpen(short cabinet, short address, string compartment)
        {
            lock (_sync) return _open.Contains($"{cabinet},{address},{compartment}");
        }

        /// <summary>
        /// The user pushes the drawer in, or shuts a compartment's lid, and it latches.
        /// </summary>
        public void PushBack(short cabinet, short address, string compartment = null)
        {
            lock (_sync) _open.Remove(compartment == null ? $"{cabinet},{address}" : $"{cabinet},{address},{compartment}");
        }

        protected override void OnReceived()
        {
            _text.Append(Encoding.ASCII.GetString(Pending.ToArray()));
            Pending.Clear();
            for (var end = _text.ToString().IndexOf('\n'); end >= 0; end = _text.ToString().IndexOf('\n'))
            {
                var frame = _text.ToString(0, end);
                _text.Remove(0, end + 1);
                var start = frame.LastIndexOf('%');
                if (start < 0 || frame.Length - start < 3)
                    continue;
                var command = frame.Substring(start + 1);
                string reply;
                lock (_sync)
                {
                    _commands.Add(command);
                    reply = Answer(command.Substring(0, 2), command.Substring(2).Split(','));
                }
                if (reply != null)
                    Write(Encoding.ASCII.GetBytes(reply));
            }
        }

        private string Answer(string name, string[] values)
        {
            switch (name)
            {
                case "TI":
                    return $"%IRti{_uid:X8}\n";
                case "TR":
                    return $"%RRtr{values[0]},1.4.0\n";
                case "TS":
                    var cabinets = _drawers.Keys.Select(x => x.Split(',')).GroupBy(x => x[0]).ToArray();
                    return $"%IRtd{cabinets.Length},{_drawers.Count}\n" + string.Concat(cabinets.Select(x =>
                        $"%IRtg{x.Key},0,8,{x.Count()}" + string.Concat(x.Select(d => "," + d[1])) + "\n"));
            }

            if (values.Length < 2)
                return null;
            var drawer = values[0] + "," + values[1];
            if (!_drawers.TryGetValue(drawer, out var compartments))
                return $"%FRdp{drawer}\n";

            switch (name)
            {
                case "DR":
                    return $"%RRdr{drawer},118,2.1.0\n";
                case "CC":
                    var rows = "ABCDEFGH".Select(row => Enumerable.Range(1, 7).Where(column => compartments.Contains($"{row}{column}")).Sum(column => 1 << (column - 1)));
                    return $"%IRcc{drawer},8x7,{compartments.Count}" + string.Concat(rows.Select(x => $",{x:X4}")) + "\n";
                case "DO":
                    _open.Add(drawer);
                    return $"%IRds{drawer},O\n";
                case "DS":
                    return $"%IRds{drawer},{(_open.Contains(drawer) ? 'O' : 'C')}\n";
            }

            if (values.Length < 3)
                return null;
            var compartment = drawer + "," + values[2];
            if (!compartments.Contains(values[2]))
                return $"%FRcp{compartment}\n";

            switch (name)
            {
                case "CO":
                    if (!_open.Contains(drawer))
                        return $"%IRcw{compartment}\n";
                    _open.Add(compartment);
                    return $"%IRcs{compartment},O\n";
                case "CS":
                    return $"%IRcs{compartment},{(_open.Contains(compartment) ? 'O' : 'C')}\n";
            }

            return null;
        }
    }
}
