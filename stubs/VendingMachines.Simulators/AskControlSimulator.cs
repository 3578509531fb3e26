// Stand-in for the Lantario ASK control program ASK_askcontrol (not the real program): its TCP
// string protocol on 127.0.0.1 and the machine it drives.
namespace VendingMachines.Simulators
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Frames are "SOH header STX fields separated by RS ETX"; a command's fields are the name,
    /// five numbers (the fifth is the box) and five texts. Replies: "SOH 0 STX OK ETX" for a done
    /// command, "SOH 9 STX -10 ETX" for a position that does not exist, and to STATE a
    /// "SOH 3 STX" record: two status groups, state, dispensing step, dispensing count, door, rolo,
    /// barrier, dispensing barrier, light, open, three positions and three speeds.
    /// </summary>
    public class AskControlSimulator : LineServer
    {
        public const int DefaultPort = 11590;
        private const char SOH = '\u0001', STX = '\u0002', ETX = '\u0003', RS = '\u001E';

        private readonly object _sync = new object();
        private readonly Queue<int> _stateSteps = new Queue<int>();
        private readonly Queue<int> _issueSteps = new Queue<int>();
        private DateTime _roloUntil = DateTime.MinValue;
        private int _state = 1000;
        private int _issueStep;
        private int _pendingCount;
        private int _box;

        public AskControlSimulator(int port = DefaultPort, string locationFile = null)
            : base(port, ETX)
        {
            LocationFile = locationFile;
        }

        /// <summary>
        /// The positions of a new cabinet.
        /// </summary>
        public static readonly string[] DefaultPositions = { "0101", "0102", "0201" };

        /// <summary>
        /// Storage positions by selection name ("0101": shelf 01, place 01).
        /// </summary>
        public List<string> Positions { get; } = new List<string>(DefaultPositions);

        /// <summary>
        /// File the program writes when a search of groups or positions ends ({0}: the box).
        /// </summary>
        public string LocationFile { get; set; }

        public bool DoorOpened { get; set; }

        public bool Asleep { get; set; }

        public bool LightOn { get; private set; }

        public bool RoloOn => DateTime.UtcNow < _roloUntil;

        public long DispensingCount { get; private set; } = 120;

        /// <summary>
        /// Positions lit by FIND (on) and not yet switched off.
        /// </summary>
        public HashSet<string> LitPositions { get; } = new HashSet<string>();

        /// <summary>
        /// Each command received, as "NAME field;field;...".
        /// </summary>
        public ConcurrentQueue<string> Commands { get; } = new ConcurrentQueue<string>();

        protected override void OnLine(string line, Writer writer)
        {
            var body = line.Substring(line.IndexOf(STX) + 1);
            var fields = body.Split(RS);
            var name = fields[0];
            int N(int i) => int.Parse(fields[i]);
            string S(int i) => fields.Length > 5 + i ? fields[5 + i] : string.Empty;
            lock (_sync)
            {
                if (name != "STATE")
                {
                    Commands.Enqueue(name + " " + string.Join(";", fields.Skip(1)));
                }

                switch (name)
                {
                    case "STATE":
                        writer.Write(StateRecord());
                        return;
                    case "INIT":
                        Asleep = false;
                        break;
                    case "HOME":
                    case "PHOTO":
                        break;
                    case "EISSUE":
                        if (!Positions.Contains(S(1)))
                        {
                            writer.Write($"{SOH}9{STX}-10{ETX}");
                            return;
                        }
                        _pendingCount = N(1);
                        _issueSteps.Enqueue(4);
                        _issueSteps.Enqueue(6);
                        break;
                    case "FIND":
                        if (!Positions.Contains(S(1)))
                        {
                            writer.Write($"{SOH}9{STX}-10{ETX}");
                            return;
                        }
                        if (N(1) == 1) LitPositions.Add(S(1)); else LitPositions.Remove(S(1));
                        break;
                    case "OUTPUT":
                        if (S(1) == "ROLO" && N(1) == 1)
                        {
                            _roloUntil = DateTime.UtcNow.AddMilliseconds(N(3));
                        }
                        else if (S(1) == "LIGHT")
                        {
                            LightOn = N(1) == 1;
                        }
                        break;
                    case "DOOR":
                        DoorOpened = true;
                        break;
                    case "ACDFINDGROUP":
                    case "ACDFINDPOSITION":
                        _box = N(5);
                        _stateSteps.Enqueue(7040);
                        _stateSteps.Enqueue(5041);
                        _stateSteps.Enqueue(1000);
                        break;
                    default:
                        writer.Write($"{SOH}9{STX}-1{ETX}");
                        return;
                }
            }
            writer.Write($"{SOH}0{STX}OK{ETX}");
        }

        /// <summary>
        /// Movements advance one step per STATE request; a search writes the location file when it
        /// is back in state 1000.
        /// </summary>
        private string StateRecord()
        {
            if (_stateSteps.Count > 0)
            {
                _state = _stateSteps.Dequeue();
                if (_state == 1000 && LocationFile != null)
                {
                    File.WriteAllLines(string.Format(LocationFile, _box), Positions);
                }
            }
            if (_issueSteps.Count > 0)
            {
                _issueStep = _issueSteps.Dequeue();
                if (_issueStep == 4)
                {
                    DispensingCount += _pendingCount;
                }
            }
            else
            {
                _issueStep = 0;
            }

            var code = Asleep ? 5555 : 1000;
            var flag = DoorOpened ? 10 : 2;
            var fields = new[]
            {
                $"{code};{flag};0", $"1;1;{(DoorOpened ? 10 : code)}", (Asleep ? 5555 : _state).ToString(), _issueStep.ToString(), DispensingCount.ToString(),
                B(DoorOpened), B(RoloOn), B(false), B(false), B(LightOn), B(false), "0.00", "0.00", "0.00", "0", "0", "0",
            };
            return $"{SOH}3{STX}{string.Join(RS.ToString(), fields)}{ETX}";
        }

        private static string B(bool value) => value ? "True" : "False";
    }
}
