using System;
using System.Linq;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.DailyUse.Client;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;
using Eldatix.TorvaNia.VendingMachines.Services.Contracts;

namespace Eldatix.TorvaNia.VendingMachines.Services
{
    /// <summary>
    /// Looks up the storage devices of the shop floor device in the stock service and initializes the
    /// adapter of each one that has an adapter type.
    /// </summary>
    public class VendingMachinesInitializer : IVendingMachinesInitializer
    {
        private readonly IVendingMachineService _vendingService;
        private readonly IStockDailyUseClientFactory _stockDailyUseClientFactory;

        public VendingMachinesInitializer(IVendingMachineService vendingService, IStockDailyUseClientFactory stockDailyUseClientFactory)
        {
            _vendingService = vendingService;
            _stockDailyUseClientFactory = stockDailyUseClientFactory;
        }

        public async Task InitializeVendingMachinesAsync(int customerId, string deviceId, InitializeReason reason)
        {
            try
            {
                System.Threading.Thread.CurrentPrincipal.EnsureCustomerIdClaimForService(customerId);
                var token = await TokenProviderFactory.ShopFloorInterfaceInstance.GetAccessTokenAsync("vending_machines_client", "shop_floor_interface_api").ConfigureAwait(false);
                var client = _stockDailyUseClientFactory.Create(deviceId, token);
                var storageDevices = await client.GetStorageDevicesAsync(deviceId, null, null).ConfigureAwait(false);

                foreach (var storageDevice in storageDevices.Where(x => x.AdapterType != (int)AdapterType.NoAdapter))
                {
                    await _vendingService.InitializeAsync(
                        new DeviceInfo { CustomerId = customerId, DeviceId = deviceId, StorageDeviceId = storageDevice.Id },
                        storageDevice.CommunicationPort,
                        storageDevice.IPAddress,
                        storageDevice.SerialNumber,
                        storageDevice.BoxNumber,
                        storageDevice.AdapterType,
                        null,
                        reason).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                VendingMachinesEventSource.Log.Failure($"Initialization of the vending machines of device '{deviceId}' failed: {ex}");
            }
        }
    }
}
