using System;
using System.Drawing;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Eldatix.TorvaNia.VendingMachines.Adapters.MphAvc100.Api
{
    public enum DoorStatus
    {
        Opened,
        Closed
    }

    public enum LocationStatus
    {
        Empty,
        Occupied
    }

    public enum CabinetLED
    {
        Off,
        Green,
        Red
    }

    /// <summary>
    /// Client of the cabinet's REST API: door lock, location occupancy sensors and LEDs.
    /// Routes: GET door, POST door/unlock, POST door/lock, PUT cabinet/led, GET locations/{n},
    /// PUT locations/{n}/led, DELETE locations/{n}/led, DELETE locations/led. Bodies and replies are JSON.
    /// </summary>
    public sealed class MphAvc100ApiClient
    {
        private static readonly HttpClient HttpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        private readonly string _baseUrl;

        public MphAvc100ApiClient(string baseUrl)
        {
            _baseUrl = baseUrl.TrimEnd('/');
        }

        public async Task<DoorStatus> GetDoorStatusAsync(CancellationToken cancellationToken)
        {
            var reply = await SendAsync(HttpMethod.Get, "door", null, cancellationToken).ConfigureAwait(false);
            return (DoorStatus)Enum.Parse(typeof(DoorStatus), (string)reply["status"], true);
        }

        public Task UnlockDoorAsync(CancellationToken cancellationToken) => SendAsync(HttpMethod.Post, "door/unlock", null, cancellationToken);

        public Task LockDoorAsync(CancellationToken cancellationToken) => SendAsync(HttpMethod.Post, "door/lock", null, cancellationToken);

        public Task SetCabinetLEDAsync(CabinetLED led, CancellationToken cancellationToken) => SendAsync(HttpMethod.Put, "cabinet/led", new { color = led.ToString() }, cancellationToken);

        public async Task<LocationStatus> GetLocationStatusAsync(int location, CancellationToken cancellationToken)
        {
            var reply = await SendAsync(HttpMethod.Get, $"locations/{location}", null, cancellationToken).ConfigureAwait(false);
            return (LocationStatus)Enum.Parse(typeof(LocationStatus), (string)reply["status"], true);
        }

        public Task SetLocationLEDAsync(int location, Color color, bool blink, CancellationToken cancellationToken)
        {
            return SendAsync(HttpMethod.Put, $"locations/{location}/led", new { color = $"#{color.R:X2}{color.G:X2}{color.B:X2}", blink }, cancellationToken);
        }

        public Task TurnOffLocationLEDAsync(int location, CancellationToken cancellationToken) => SendAsync(HttpMethod.Delete, $"locations/{location}/led", null, cancellationToken);

        public Task TurnOffAllLocationsLEDsAsync(CancellationToken cancellationToken) => SendAsync(HttpMethod.Delete, "locations/led", null, cancellationToken);

        private async Task<JObject> SendAsync(HttpMethod method, string path, object body, CancellationToken cancellationToken)
        {
            using (var request = new HttpRequestMessage(method, _baseUrl + "/" + path))
            {
                if (body != null)
                {
                    request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                }

                using (var response = await HttpClient.SendAsync(request, cancellationToken).ConfigureAwait(false))
                {
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new HttpRequestException($"MPH AVC-100 {method} {path} failed with {(int)response.StatusCode}: {content}");
                    }
                    return string.IsNullOrWhiteSpace(content) ? new JObject() : JObject.Parse(content);
                }
            }
        }
    }
}
