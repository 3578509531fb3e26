using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TorvaNia.Core.Contracts
{
    /// <summary>
    /// A device as the daily-use service lists it (StockDailyUse/DeviceViews). The web app reads the id and the
    /// lock; every other field the service sends is kept as it came, so the device passes on to the client whole.
    /// </summary>
    public class DeviceInfoView
    {
        public string Id { get; set; }
        public bool IsLocked { get; set; }

        [JsonExtensionData]
        public IDictionary<string, JToken> Fields { get; set; }
    }
}
