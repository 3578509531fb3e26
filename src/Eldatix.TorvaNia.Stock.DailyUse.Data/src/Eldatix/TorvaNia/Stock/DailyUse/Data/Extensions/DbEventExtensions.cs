/*
 * Turns a stored DbEvent back into a typed event by decoding its Data bytes as UTF-8 text and
 * deserializing that JSON with Json.NET.
 */
using System.Text;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Stock.DailyUse.Data.Events;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Extensions
{
    public static class DbEventExtensions
    {
        public static TEvent ToEvent<TEvent>(this DbEvent dbEvent)
            where TEvent : DeviceEvent
        {
            // The caller chooses TEvent, and the stored Type column is not consulted. If the bytes
            // hold JSON null, the result is null. If Data is null, the decoding step throws.
            return (TEvent)JsonConvert.DeserializeObject(Encoding.UTF8.GetString(dbEvent.Data), typeof(TEvent));
        }
    }
}
