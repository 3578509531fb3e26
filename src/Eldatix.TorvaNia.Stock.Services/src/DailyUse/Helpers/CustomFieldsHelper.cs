/*
 * Builds an ItemDeviceAssignmentView from an item id and a device id, loading the matching item
 * and device through the two read-only repositories.
 */
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers
{
    internal static class CustomFieldsHelper
    {
        public static ItemDeviceAssignmentView CreateDeviceAssignmentView(
            string itemId,
            string deviceId,
            IReadOnlyRepository<Device> deviceRepository,
            IReadOnlyRepository<Item> itemRepository)
        {
            // The ids are copied as given, and Item and Device hold whatever each repository's Get
            // returns for them.
            return new ItemDeviceAssignmentView
            {
                ItemId = itemId,
                Item = itemRepository.Get(itemId),
                DeviceId = deviceId,
                Device = deviceRepository.Get(deviceId)
            };
        }
    }
}
