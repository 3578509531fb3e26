// Stand-in for the MPH AVC-100 cabinet REST API (not the real device).
namespace VendingMachines.Simulators
{
    using System;
    using System.Collections.Concurrent;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Threading.Tasks;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Routes: GET door, POST door/unlock, POST door/lock, PUT cabinet/led, GET locations/{n},
    /// PUT locations/{n}/led, DELETE locations/{n}/led, DELETE locations/led. An unlocked door is opened
    /// by the operator, who takes (or puts) the item of the lit location and closes the door.
    /// </summary>
    public class MphAvc100Simulator : IDisposable
    {
        public const int DefaultPort = 8000;

        private readonly HttpListener _listener = new HttpListener();

        public MphAvc100Simulator(int port = DefaultPort)
        {
            Port = port;
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        }

        public int Port { get; }

        public bool DoorOpen { get; set; }

        public string CabinetLed { get; set; } = "Off";

        /// <summary>
        /// Occupied locations.
        /// </summary>
        public ConcurrentDictionary<int, bool> Occupied { get; } = new ConcurrentDictionary<int, bool>();

        public ConcurrentDictionary<int, string> LocationLeds { get; } = new ConcurrentDictionary<int, string>();

        public int OperatorDelayMs { get; set; } = 300;

        public MphAvc100Simulator Start()
        {
            _listener.Start();
            Task.Run(ServeAsync);
            return this;
        }

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return;
                }

                try
                {
                    Handle(context);
                }
                catch (Exception ex)
                {
                    Reply(context, 500, new JObject { ["error"] = ex.Message });
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var method = context.Request.HttpMethod;
            var path = context.Request.Url.AbsolutePath.Trim('/');
            var segments = path.Split('/');
            string body;
            using (var reader = new StreamReader(context.Request.InputStream))
            {
                body = reader.ReadToEnd();
            }

            if (method == "GET" && path == "door")
            {
                Reply(context, 200, new JObject { ["status"] = DoorOpen ? "Opened" : "Closed" });
            }
            else if (method == "POST" && path == "door/unlock")
            {
                Reply(context, 200, null);
                Task.Delay(OperatorDelayMs).ContinueWith(_ => OperatorOpens());
            }
            else if (method == "POST" && path == "door/lock")
            {
                Reply(context, 200, null);
            }
            else if (method == "PUT" && path == "cabinet/led")
            {
                CabinetLed = (string)JObject.Parse(body)["color"];
                Reply(context, 200, null);
            }
            else if (method == "DELETE" && path == "locations/led")
            {
                LocationLeds.Clear();
                Reply(context, 200, null);
            }
            else if (segments.Length >= 2 && segments[0] == "locations" && int.TryParse(segments[1], out var location))
            {
                if (method == "GET" && segments.Length == 2)
                {
                    Reply(context, 200, new JObject { ["status"] = Occupied.TryGetValue(location, out var occupied) && occupied ? "Occupied" : "Empty" });
                }
                else if (method == "PUT" && segments.Length == 3)
                {
                    LocationLeds[location] = (string)JObject.Parse(body)["color"];
                    Reply(context, 200, null);
                }
                else if (method == "DELETE" && segments.Length == 3)
                {
                    LocationLeds.TryRemove(location, out _);
                    Reply(context, 200, null);
                }
                else
                {
                    Reply(context, 404, null);
                }
            }
            else
            {
                Reply(context, 404, null);
            }
        }

        /// <summary>
        /// The operator opens the door, swaps the content of the lit locations and closes the door.
        /// </summary>
        private void OperatorOpens()
        {
            DoorOpen = true;
            Task.Delay(OperatorDelayMs).ContinueWith(_ =>
            {
                foreach (var location in LocationLeds.Keys)
                {
                    Occupied[location] = !(Occupied.TryGetValue(location, out var occupied) && occupied);
                }
                Task.Delay(OperatorDelayMs).ContinueWith(__ => DoorOpen = false);
            });
        }

        private static void Reply(HttpListenerContext context, int status, JObject body)
        {
            context.Response.StatusCode = status;
            var bytes = Encoding.UTF8.GetBytes(body?.ToString() ?? string.Empty);
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
