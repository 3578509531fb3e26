/*
 * Item location view tied to an item action list and an action, with its stock location id.
 * Newtonsoft serializes its Type as the enum name, not the number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class ItemLocationForItemActionView : ItemLocationView
    {
        public string ItemActionListId { get; set; }
        public string ItemActionId { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public ItemActionType Type { get; set; }
        public string StockLocationId { get; set; }
    }
}
