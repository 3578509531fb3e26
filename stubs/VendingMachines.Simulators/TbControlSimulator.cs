// Stand-in for the Lantario TB_control program and its cabinets (not the real program): XML frames (STX ... ETX) on 127.0.0.1.
namespace VendingMachines.Simulators
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml.Linq;

    /// <summary>
    /// TB_control: answers each command with an "answer" frame carrying the command id, replies to a
    /// "state" request with the state of every cabinet, and sends the state to every client whenever
    /// it changes. Cabinets are known by serial number; positions are the shelf/position marks that exist.
    /// </summary>
    public sealed class TbControlSimulator : IDisposable
    {
        public const int Idle = 1000;
        public const int Busy = 2000;
        public const int Sleep = 5555;
        public const int DoorInput = 1;
        public const int RoloInput = 2;
        private const char STX = (char)2;
        private const char ETX = (char)3;

        private readonly TcpListener _listener;
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        private readonly List<NetworkStream> _clients = new List<NetworkStream>();
        private readonly Dictionary<long, Cabinet> _cabinets = new Dictionary<long, Cabinet>();

        public TbControlSimulator(int port = 0)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        /// <summary>
        /// Every command received, as "COMMAND serial param=value ...".
        /// </summary>
        public List<string> Commands { get; } = new List<string>();

        /// <summary>
        /// Milliseconds one dispense step (moving, then handing out) takes.
        /// </summary>
        public int StepMs { get; set; } = 1500;

        public class Cabinet
        {
            public long SerialNo;
            public int State = Idle;
            public int Input;
            public int Output;
            public int Step = 100;
            public long Counter;
            public HashSet<string> Positions = new HashSet<string>();
        }

        public TbControlSimulator Start()
        {
            _listener.Start();
            Task.Run(AcceptAsync);
            return this;
        }

        /// <summary>
        /// Connects a cabinet; every client is sent the new state.
        /// </summary>
        public Cabinet AddCabinet(long serialNo, int input, params string[] positions)
        {
            var cabinet = new Cabinet { SerialNo = serialNo, Input = input };
            cabinet.Positions.UnionWith(positions);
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

        private async Task AcceptAsync()
        {
            while (!_stop.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return;
                }

                var stream = client.GetStream();
                lock (_clients)
                {
                    _clients.Add(stream);
                }
                Write(stream, StateFrame());
                var _ = Task.Run(() => Serve(client, stream));
            }
        }

        private void Serve(TcpClient client, NetworkStream stream)
        {
            var buffer = new byte[4096];
            var pending = new StringBuilder();
            try
            {
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    pending.Append(Encoding.UTF8.GetString(buffer, 0, count));
                    int end;
                    while ((end = pending.ToString().IndexOf(ETX)) >= 0)
                    {
                        var frame = pending.ToString(0, end).TrimStart(STX, '\uFEFF');
                        pending.Remove(0, end + 1);
                        var reply = Handle(XElement.Parse(frame));
                        if (reply != null)
                        {
                            Write(stream, reply);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                lock (_clients)
                {
                    _clients.Remove(stream);
                }
                client.Close();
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

        private void Broadcast(string frame)
        {
            NetworkStream[] clients;
            lock (_clients)
            {
                clients = _clients.ToArray();
            }
            foreach (var client in clients)
            {
                Write(client, frame);
            }
        }

        private static void Write(NetworkStream stream, string frame)
        {
            var bytes = Encoding.UTF8.GetBytes(STX + frame + ETX);
            lock (stream)
            {
                try
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception)
                {
                }
            }
        }

        private void Later(int delayMs, Action action)
        {
            Task.Delay(delayMs, _stop.Token).ContinueWith(t => { if (!t.IsCanceled) action(); });
        }

        public void Dispose()
        {
            _stop.Cancel();
            _listener.Stop();
            lock (_clients)
            {
                _clients.ForEach(x => x.Close());
            }
        }
    }
}
