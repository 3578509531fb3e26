/*
 * Contract that returns an overview of a serialized item instance, either by device and instance
 * id or by item id alone.
 */
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface ISerializedItemOverviewService
    {
        SerializedItemInstanceOverview Get(string deviceId, string serializedItemInstanceId);
        SerializedItemInstanceOverview GetByItemId(string itemId);
    }
}
