using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Claims;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.VendingMachines;
using Eldatix.TorvaNia.VendingMachines.Services;
using Eldatix.TorvaNia.VendingMachines.Services.Contracts;

namespace VendingAdapters.Tests
{
    /// <summary>
    /// The shop-floor interface on 127.0.0.1 as far as the vending service asks it before an
    /// operation: a token and the storage device (address, serial number, COM port, box) by id.
    /// </summary>
    internal sealed class ShopFloorStub
    {
        private readonly HttpListener _listener = new HttpListener();

        /// <summary>
        /// There is one instance per test run, so one listener and one set of global settings serve
        /// every harness.
        /// </summary>
        public static readonly ShopFloorStub Instance = new ShopFloorStub();

        public ConcurrentDictionary<string, (string Manufacturer, string IPAddress, string SerialNumber, short ComPort)> Devices { get; }
            = new ConcurrentDictionary<string, (string, string, string, short)>();

        private ShopFloorStub()
        {
            // Port 0 lets the system pick a free port. HttpListener cannot pick one itself, so the
            // probe frees the port before the prefix claims it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // HttpListener prefixes must end with '/'.
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            Task.Run(Serve);

            var uri = $"http://127.0.0.1:{port}";
            // These global settings point the vending service at this stub for both the shop-floor
            // and base calls.
            ConnectivitySettings.Instance.ShopFloorInterfaceBaseUri = uri;
            ConnectivitySettings.Instance.BaseUri = uri;
            ConnectivitySettings.Instance.IsOnPremise = true;
            SecuritySettings.Instance.CustomerSecret = "local";
            SecuritySettings.Instance.CustomerId = 1;
            SecuritySettings.Instance.BrandId = 1;
            // The emulator is off, so the service reaches the real adapters.
            VendingMachinesSettings.Instance.IsEmulatorEnabled = false;
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                // GetContextAsync throws once the listener stops, which ends the loop.
                try { context = await _listener.GetContextAsync().ConfigureAwait(false); }
                catch { return; }
                // The OData filter arrives escaped. Unescaping restores the quotes and spaces the
                // regex below needs.
                var bytes = Encoding.UTF8.GetBytes(Answer(Uri.UnescapeDataString(context.Request.Url.PathAndQuery)));
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private string Answer(string path)
        {
            // Any token request gets the same bearer token, valid for 3600 s.
            if (path.Contains("/connect/token")) return "{\"access_token\":\"t\",\"token_type\":\"Bearer\",\"expires_in\":3600}";
            // The id comes from "(Id eq '...')". It is empty when the path has no such filter.
            var id = Regex.Match(path, @"\(Id eq '([^']*)'\)").Groups[1].Value;
            if (path.Contains("StorageDeviceViews") && Devices.TryGetValue(id, out var d))
                return "{\"value\":[{\"Id\":\"" + id + "\",\"DeviceType\":\"LocationControlled\",\"Manufacturer\":\"" + d.Manufacturer + "\",\"IPAddress\":\"" + d.IPAddress +
                       "\",\"SerialNumber\":\"" + d.SerialNumber + "\",\"CommunicationPort\":" + d.ComPort + ",\"CommunicationPort@odata.type\":\"#Int16\",\"BoxNumber\":1,\"BoxNumber@odata.type\":\"#Int16\"}]}";
            // An unknown id or any other query gets an empty list, not an error.
            return "{\"value\":[]}";
        }
    }

    /// <summary>
    /// The vending service as the program builds it, with an events handler that records what
    /// the adapters report. Each test uses its own storage device, so it gets its own adapter.
    /// </summary>
    internal sealed class ServiceHarness : IMachineEventsHandler
    {
        /// <summary>
        /// Adapters may raise events from other threads, so every access to this list takes its
        /// lock.
        /// </summary>
        private readonly List<VendingMachineEvent> _events = new List<VendingMachineEvent>();

        public ServiceHarness(string storageDeviceId, string manufacturer, string ipAddress = "", string serialNumber = "SN1", short comPort = 3)
        {
            // Touching Instance first puts the stub's settings in place before the service below
            // is built.
            ShopFloorStub.Instance.Devices[storageDeviceId] = (manufacturer, ipAddress, serialNumber, comPort);
            // The principal carries customer id 1, the same as DeviceInfo and the security
            // settings.
            Thread.CurrentPrincipal = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(Claims.CustomerId, "1") }, "test"));
            Device = new DeviceInfo { CustomerId = 1, DeviceId = "D1", StorageDeviceId = storageDeviceId };
            Service = new VendingMachineService(this);
        }

        public VendingMachineService Service { get; }

        public DeviceInfo Device { get; }

        public Task OnEventOccured(VendingMachineEvent @event)
        {
            lock (_events) _events.Add(@event);
            return Task.CompletedTask;
        }

        public EventType[] Events
        {
            // This returns a copy, so callers can enumerate while events keep arriving.
            get { lock (_events) return _events.Select(x => x.EventType).ToArray(); }
        }

        public VendingMachineEvent Last(EventType type)
        {
            lock (_events) return _events.LastOrDefault(x => x.EventType == type);
        }

        public bool WaitFor(EventType type, int timeoutMs = 10000) => SpinWait.SpinUntil(() => Events.Contains(type), timeoutMs);

        public static bool WaitUntil(Func<bool> condition, int timeoutMs = 10000) => SpinWait.SpinUntil(condition, timeoutMs);

        /// <summary>
        /// LocationId is "L" plus the location; the Locked assertions expect "L2-1-1".
        /// </summary>
        public static PickItemLocation Location(string location, string hardwareAddress = "1") => new PickItemLocation
        {
            HardwareAddress = hardwareAddress, Location = location, LocationId = "L" + location, ItemId = "I1", ItemIdentification = "Item I1", Quantity = 1,
        };
    }
}
