/*
 * Identifies one serial-numbered instance of an item at a location, with an optional status.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    using Lookups;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    public sealed class OrderingSerializedInstanceProxy
    {
        public string Id { get; set; }

        public string ItemId { get; set; }

        public string LocationId { get; set; }

        public string SerialNumber { get; set; }

        /// <summary>
        /// StringEnumConverter makes Json.NET write and read the status as its enum name instead of
        /// a number, and a null status stays null.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public SerializedInstanceStatus? InstanceStatus { get; set; }
    }
}
