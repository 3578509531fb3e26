using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Stock.DailyUse.Client.Proxies;

namespace Eldatix.TorvaNia.Stock.DailyUse.Client.Extensions
{
    /// <summary>
    /// Reads typed values from an OData entry. A missing key or a null value gives null.
    /// </summary>
    internal static class EntryExtensions
    {
        public static string AsString(this IDictionary<string, object> entry, string key)
            => entry.TryGetValue(key, out var value) ? value?.ToString() : null;

        public static bool? AsBool(this IDictionary<string, object> entry, string key)
            => entry.TryGetValue(key, out var value) && value != null ? Convert.ToBoolean(value) : (bool?)null;

        public static int? AsInt(this IDictionary<string, object> entry, string key)
            => entry.TryGetValue(key, out var value) && value != null ? Convert.ToInt32(value) : (int?)null;

        public static IDictionary<string, object> AsObject(this IDictionary<string, object> entry, string key)
            => entry.TryGetValue(key, out var value) ? value as IDictionary<string, object> : null;

        public static StockLocationProxy[] AsStockLocations(this IDictionary<string, object> entry, string key)
            => entry.TryGetValue(key, out var value) && value is IEnumerable<object> items
                ? items.OfType<IDictionary<string, object>>().Select(x => new StockLocationProxy
                {
                    Id = x.AsString("Id"),
                    StorageDeviceId = x.AsString("StorageDeviceId"),
                    StorageModuleId = x.AsString("StorageModuleId")
                }).ToArray()
                : null;
    }
}
