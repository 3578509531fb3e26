/*
 * Reads item quantities and ordering location assignments for devices. One method returns a
 * quantity for an item, device and serial number, and two return OrderingLocationAssignmentView
 * collections filtered by stock and device ids.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface IItemQuantityService
    {
        int GetItemQuantityOnDeviceForService(string itemId, string deviceId, string serialNumber);

        /// <summary>
        /// This variant filters by service vendor ids, while the next one filters by vendor ids.
        /// </summary>
        IReadOnlyCollection<OrderingLocationAssignmentView> GetItemLocationAssignmentForService(
            IEnumerable<string> stockIds,
            IEnumerable<string> serviceVendorIds,
            IEnumerable<string> deviceIds);

        IReadOnlyCollection<OrderingLocationAssignmentView> GetItemLocationAssignments(IEnumerable<string> stockIds,
            IEnumerable<string> vendorIds,
            IEnumerable<string> deviceIds);
    }
}
