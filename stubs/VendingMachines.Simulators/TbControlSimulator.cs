// Stand-in for the Lantario TB_control program and its cabinets (not the real program): XML frames (STX ... ETX) on 127.0.0.1.
namespace VendingMachines.Simulators
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// TB_control: answers each command with an "answer" frame carrying the command id, replies to a
    /// "state" request with the state of every cabinet and to LAYOUT with the layout of every cabinet,
    /// and sends the state to every client on connecting and whenever it changes. Cabinets are known by
    /// serial number; positions are the shelf/position marks TB_control knows (the shelf is the first two
    /// characters), found again among the fitted ones by a search (ACDFINDGROUP, ACDFINDPOSITION).
    /// </summary>
    public sealed class TbControlSimulator : LineServer
    {
        public const int Idle = 1000;
        public const int Busy = 2000;
        public const int Sleep = 5555;
        public const int Searching = 9999;
        public const int DoorInput = 1;
        public const int RoloInput = 2;
        private const char STX = (char)2;
        private const char ETX = (char)3;

        private readonly Dictionary<long, Cabinet> _cabinets = new Dictionary<long, Cabinet>();

        public TbControlSimulator(int port = 0) : base(port, ETX)
        {
        }

        /// <summary>
        /// Every command received, as "COMMAND serial param=value ...".
        /// </summary>
        public List<string> Commands { get; } = new List<string>();

        /// <summary>
        /// Milliseconds one dispense step (moving, then handing out) takes.
        /// </summary>
        public int StepMs { get; set; } = 1500;

        /// <summary>
        /// Shelf width in mm, shared out evenly among the positions of a shelf.
        /// </summary>
        public int ShelfWidth { get; set; } = 600;

        /// <summary>
        /// Distance between shelves in mm.
        /// </summary>
        public int ShelfHeight { get; set; } = 100;

        public int ShelfDepth { get; set; } = 300;

        public class Cabinet
        {
            public long SerialNo;
            public int State = Idle;
            public int Input;
            public int Output;
            public int Step = 100;
            public long Counter;
            /// <summary>
            /// Positions TB_control knows (ISSUE, FIND, LAYOUT).
            /// </summary>
            public HashSet<string> Positions = new HashSet<string>();
            /// <summary>
            /// Positions fitted in the cabinet (what a search finds).
            /// </summary>
            public HashSet<string> Fitted = new HashSet<string>();
            /// <summary>
            /// Shelves fitted in the cabinet, by name.
            /// </summary>
            public SortedSet<string> Shelves = new SortedSet<string>(StringComparer.Ordinal);
        }

        public static string ShelfOf(string position) => position.Length > 2 ? position.Substring(0, 2) : position;

        /// <summary>
        /// Connects a cabinet; every client is sent the new state.
        /// </summary>
        public Cabinet AddCabinet(long serialNo, int input, params string[] positions)
        {
            var cabinet = new Cabinet { SerialNo = serialNo, Input = input };
            cabinet.Positions.UnionWith(positions);
            cabinet.Fitted.UnionWith(positions);
            cabinet.Shelves.UnionWith(positions.Select(ShelfOf));
            lock (_cabinets)
            {
                _cabinets[serialNo] = cabinet;
            }
            Broadcast(StateFrame());
            return cabinet;
        }

        public Cabinet this[long serialNo]
        {
            get { lock (_cabinets) return _cabinets[serialNo]; }
        }

        /// <summary>
        /// Changes a cabinet (a door or shutter moved by hand, a new state) and reports it to every client.
        /// </summary>
        public void Change(long serialNo, Action<Cabinet> change)
        {
            lock (_cabinets)
            {
                change(_cabinets[serialNo]);
            }
            Broadcast(StateFrame());
        }

        protected override void OnConnected(Writer writer)
        {
            writer.Write(STX + StateFrame() + ETX);
        }

        protected override void OnLine(string line, Writer writer)
        {
            var reply = Handle(XElement.Parse(line.TrimStart(STX, '\uFEFF')));
            if (reply != null)
            {
                writer.Write(STX + reply + ETX);
            }
        }

        private string Handle(XElement root)
        {
            var content = root.Element("content");
            if ((string)root.Element("type") == "state")
            {
                return StateFrame();
            }

            var command = (string)content.Element("command");
            var id = (int)content.Element("id");
            var serialNo = (long?)content.Element("serial_no") ?? (long)content.Element("toolboxes").Element("serial_no");
            var param = content.Element("params")?.Elements("param").ToDictionary(x => (string)x.Attribute("name"), x => x.Value) ?? new Dictionary<string, string>();
            lock (Commands)
            {
                Commands.Add($"{command} {serialNo}" + string.Concat(param.Select(x => $" {x.Key}={x.Value}")));
            }

            Cabinet cabinet;
            lock (_cabinets)
            {
                if (!_cabinets.TryGetValue(serialNo, out cabinet))
                {
                    return Answer(id, 1, (1, $"Toolbox {serialNo} is not connected"));
                }
            }

            switch (command)
            {
                case "ISSUE":
                    if (!cabinet.Positions.Contains(param["position"]))
                    {
                        return Answer(id, 1, (0x0010, $"Position {param["position"]} does not exist"));
                    }
                    var requested = int.Parse(param["requested"]);
                    Later(0, () => Change(serialNo, x => { x.State = Busy; x.Step = 10; }));
                    Later(StepMs, () => Change(serialNo, x => { x.Step = 100; x.Counter += requested; x.State = Idle; }));
                    return Answer(id, 0);
                case "FIND":
                    if (!cabinet.Positions.Contains(param["position"]))
                    {
                        return Answer(id, 1, (0x000a, $"Position {param["position"]} does not exist"));
                    }
                    Later(0, () => Change(serialNo, x => x.State = Busy));
                    Later(StepMs, () => Change(serialNo, x => x.State = Idle));
                    return Answer(id, 0);
                case "OUTPUT":
                    var output = int.Parse(param["id"]);
                    var on = param["activate"] == "1";
                    var seconds = int.Parse(param["timeout"]);
                    // Output 1 opens the door lock (the door then swings open); output 3 lifts the
                    // shutter, which falls again after the given seconds; 2 and 4 are lights.
                    Later(0, () => Change(serialNo, x =>
                    {
                        x.Output = on ? x.Output | (1 << output) : x.Output & ~(1 << output);
                        if (on && output == 1) x.Input |= DoorInput;
                        if (on && output == 3) x.Input |= RoloInput;
                    }));
                    if (on && output == 3)
                    {
                        Later(seconds * 1000, () => Change(serialNo, x => x.Input &= ~RoloInput));
                    }
                    return Answer(id, 0);
                case "ACDFINDGROUP":
                case "ACDFINDPOSITION":
                    // A search of the whole cabinet, or of one shelf (its number), finds the fitted
                    // positions there; TB_control then knows those instead of the ones it had.
                    Func<string, bool> searched = x => true;
                    if (command == "ACDFINDPOSITION")
                    {
                        var shelf = int.Parse(param["shelf"]);
                        searched = x => int.TryParse(ShelfOf(x), out var n) && n == shelf;
                    }
                    Later(0, () => Change(serialNo, x => x.State = Searching));
                    Later(StepMs, () => Change(serialNo, x =>
                    {
                        var found = x.Fitted.Where(searched).ToList();
                        x.Positions.RemoveWhere(p => searched(p));
                        x.Positions.UnionWith(found);
                        x.Shelves.UnionWith(found.Select(ShelfOf));
                        x.State = Idle;
                    }));
                    return Answer(id, 0);
                case "LAYOUT":
                    return LayoutFrame();
                case "HOME":
                    Later(0, () => Change(serialNo, x => { x.State = Idle; x.Step = 100; }));
                    return Answer(id, 0);
                default:
                    return Answer(id, 0);
            }
        }

        private static string Answer(int id, int answer, params (int Id, string Text)[] errors)
        {
            var content = new XElement("content", new XElement("id", id), new XElement("answer", answer));
            if (errors.Length > 0)
            {
                content.Add(new XElement("errors", errors.Select(x => new XElement("error", new XAttribute("id", x.Id), x.Text))));
            }
            return new XElement("root", new XElement("type", "answer"), content).ToString(SaveOptions.DisableFormatting);
        }

        private string StateFrame()
        {
            lock (_cabinets)
            {
                var content = new XElement("content", _cabinets.Values.Select(x => new XElement("TB", new XAttribute("id", 0),
                    new XElement("serial_no", x.SerialNo), new XElement("state", x.State), new XElement("counter", x.Counter),
                    new XElement("error", 0), new XElement("cmderr", 0),
                    new XElement("states", new XElement("fw", x.State), new XElement("input", x.Input), new XElement("output", x.Output), new XElement("step", x.Step), new XElement("video", 0)))));
                return new XElement("root", new XElement("type", "state"), content).ToString(SaveOptions.DisableFormatting);
            }
        }

        /// <summary>
        /// The layout of every cabinet: shelves bottom up, each with its positions side by side,
        /// sharing the shelf width.
        /// </summary>
        private string LayoutFrame()
        {
            lock (_cabinets)
            {
                var content = new XElement("content", _cabinets.Values.Select(x => new XElement("TB", new XAttribute("id", 0),
                    new XElement("serial_number", x.SerialNo), new XElement("state", 0),
                    new XElement("cabinets", x.Shelves.Select((shelf, i) =>
                    {
                        var positions = x.Positions.Where(p => ShelfOf(p) == shelf).OrderBy(p => p, StringComparer.Ordinal).ToList();
                        var width = positions.Count == 0 ? ShelfWidth : ShelfWidth / positions.Count;
                        return new XElement("shelf", new XAttribute("order", i + 1), new XElement("name", shelf),
                            positions.Select((p, j) => new XElement("position", new XAttribute("order", j + 1),
                                new XElement("name", p), new XElement("status", 0), new XElement("code", 1),
                                new XElement("dimensions", new XElement("axisx", j * width), new XElement("axisy", i * ShelfHeight),
                                    new XElement("width", width), new XElement("height", ShelfHeight), new XElement("depth", ShelfDepth)))));
                    })))));
                return new XElement("root", new XElement("type", "layout"), content).ToString(SaveOptions.DisableFormatting);
            }
        }

        private void Broadcast(string frame)
        {
            WriteToAll(STX + frame + ETX);
        }
    }
}
