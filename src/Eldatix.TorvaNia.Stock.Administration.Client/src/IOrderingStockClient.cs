using Eldatix.TorvaNia.Stock.Administration.Client.Proxies;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Stock.Administration.Client
{
    /// <summary>
    /// Defines a client for interfacing with the StockingInformation API.
    /// </summary>
    public interface IOrderingStockClient
    {
        /// <summary>
        /// Gets all ordering devices based on selected stock and device ids.
        /// </summary>
        /// <param name="stocks">Stock id's to fetch devices for.</param>
        /// <param name="devices">Device id's to fetch devices for.</param>
        /// <returns>All ordering devices and info.</returns>
        Task<IEnumerable<OrderingDeviceInfoProxy>> GetOrderingDevicesInfoAsync(IEnumerable<string> stocks, IEnumerable<string> devices);

        /// <summary>
        /// Gets all ordering items based on selected vendors and service vendors.
        /// </summary>
        /// <param name="vendors">Vendor ids to filter by.</param>
        /// <param name="serviceVendors">Service vendor ids to filter by.</param>
        /// <returns>All ordering items and info.</returns>
        Task<IEnumerable<OrderingItemInfoProxy>> GetOrderingItemsInfoAsync(IEnumerable<string> vendors, IEnumerable<string> serviceVendors);

        /// <summary>
        /// Gets all serialized instances based on selected vendors and service vendors.
        /// </summary>
        /// <param name="vendors">Vendor ids to filter by.</param>
        /// <param name="serviceVendors">Service vendor ids to filter by.</param>
        /// <returns>All serialized instances and info.</returns>
        Task<IEnumerable<OrderingSerializedInstanceProxy>> GetOrderingSerializedInstancesAsync(IEnumerable<string> vendors, IEnumerable<string> serviceVendors);

        /// <summary>
        /// Gets all ordering device assignments based on selected stocks, devices, vendors and service vendors.
        /// </summary>
        /// <param name="stocks">Stock id's to filter by.</param>
        /// <param name="devices">Device id's to filter by.</param>
        /// <param name="vendors">Vendor ids to filter by.</param>
        /// <param name="serviceVendors">Service vendor ids to filter by.</param>
        /// <returns>All ordering device assignment and info</returns>
        Task<IEnumerable<OrderingDeviceAssignmentProxy>> GetOrderingDeviceAssignmentsAsync(IEnumerable<string> stocks, IEnumerable<string> devices, IEnumerable<string> vendors, IEnumerable<string> serviceVendors);

        /// <summary>
        /// Gets all ordering location assignments based on selected stocks, vendors and devices.
        /// </summary>
        /// <param name="stocks">Stock id's to filter by.</param>
        /// <param name="vendors">Vendor ids to filter by.</param>
        /// <param name="devices">Device id's to filter by.</param>
        /// <returns>All ordering device assignment and info</returns>
        Task<IEnumerable<OrderingLocationAssignmentProxy>> GetOrderingLocationAssignmentsAsync(IEnumerable<string> stocks, IEnumerable<string> vendors, IEnumerable<string> devices);

        /// <summary>
        /// Gets all service location assignments based on selected stocks, service vendors and devices.
        /// </summary>
        /// <param name="stocks">Stock id's to filter by.</param>
        /// <param name="vendors">Service vendor ids to filter by.</param>
        /// <param name="devices">Device id's to filter by.</param>
        /// <returns>All service device assignment and info</returns>
        Task<IEnumerable<OrderingLocationAssignmentProxy>> GetOrderingLocationAssignmentForServiceAsync(IEnumerable<string> stocks, IEnumerable<string> vendors, IEnumerable<string> devices);
    }
}
