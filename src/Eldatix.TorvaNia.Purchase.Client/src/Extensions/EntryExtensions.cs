using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Purchase.Client.Proxies;
using Newtonsoft.Json.Linq;

namespace Eldatix.TorvaNia.Purchase.Client.Extensions
{
    /// <summary>
    /// Reads typed values from an OData entry. A missing key or a null value gives null, or the type's
    /// default for the non-nullable readers.
    /// </summary>
    internal static class EntryExtensions
    {
        public static string AsString(this IDictionary<string, object> entry, string key)
            => entry != null && entry.TryGetValue(key, out var value) ? value?.ToString() : null;

        public static IDictionary<string, object> AsObject(this IDictionary<string, object> entry, string key)
            => entry != null && entry.TryGetValue(key, out var value) ? value as IDictionary<string, object> : null;

        public static int? AsNullableInt(this IDictionary<string, object> entry, string key)
            => entry != null && entry.TryGetValue(key, out var value) && value != null ? Convert.ToInt32(value) : (int?)null;

        public static int AsInt(this IDictionary<string, object> entry, string key)
            => entry.AsNullableInt(key) ?? 0;

        public static decimal AsDecimal(this IDictionary<string, object> entry, string key)
            => entry != null && entry.TryGetValue(key, out var value) && value != null ? Convert.ToDecimal(value) : 0m;

        public static DateTimeOffset? AsNullableDateTimeOffset(this IDictionary<string, object> entry, string key)
            => entry != null && entry.TryGetValue(key, out var value) && value != null
                ? value is DateTimeOffset offset ? offset : value is DateTime date ? new DateTimeOffset(date) : DateTimeOffset.Parse(value.ToString())
                : (DateTimeOffset?)null;

        public static DateTimeOffset AsDateTimeOffset(this IDictionary<string, object> entry, string key)
            => entry.AsNullableDateTimeOffset(key) ?? default(DateTimeOffset);

        /// <summary>
        /// The expanded order lines (with their translations) as order items.
        /// </summary>
        public static ICollection<PurchaseOrderItem> AsOrderItems(this IDictionary<string, object> entry, string key)
            => entry != null && entry.TryGetValue(key, out var value) && value != null
                ? JToken.FromObject(value).ToObject<List<PurchaseOrderItem>>()
                : null;

        public static IEnumerable<PurchaseOrderProxy> AsPurchaseOrders(this IEnumerable<IDictionary<string, object>> entries)
            => entries.Select(x => new PurchaseOrderProxy
            {
                OrderId = x.AsString(nameof(PurchaseOrderProxy.OrderId)),
                VendorId = x.AsString(nameof(PurchaseOrderProxy.VendorId)),
                VendorName = x.AsString(nameof(PurchaseOrderProxy.VendorName)),
                DeviceId = x.AsString(nameof(PurchaseOrderProxy.DeviceId)),
                DeviceName = x.AsString(nameof(PurchaseOrderProxy.DeviceName)),
            }).ToArray();
    }
}
