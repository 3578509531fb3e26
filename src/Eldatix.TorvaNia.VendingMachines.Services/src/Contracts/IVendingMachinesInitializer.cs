using System.Threading.Tasks;

namespace Eldatix.TorvaNia.VendingMachines.Services.Contracts
{
    public interface IVendingMachinesInitializer
    {
        /// <summary>
        /// Initializes every vending machine (storage device with an adapter) of the shop floor device.
        /// </summary>
        Task InitializeVendingMachinesAsync(int customerId, string deviceId, InitializeReason reason);
    }
}
