namespace Eldatix.TorvaNia.VendingMachines.Client.Contracts
{
    using System.Threading.Tasks;
    using Proxies;

    /// <summary>
    /// Client of the vending machines Web API (VendingMachine controller).
    /// </summary>
    public interface IVendingMachinesClient
    {
        /// <summary>
        /// Asks the service to initialize the vending machines of the device.
        /// </summary>
        Task InitializeMachinesAsync(int customerId, string deviceId, InitializeReason reason);

        /// <summary>
        /// Pushes the configuration of the storage modules to the storage device.
        /// </summary>
        Task UpdateConfigurationAsync(UpdateConfigurationProxy configuration);
    }

    public interface IVendingMachineClientFactory
    {
        IVendingMachinesClient Create();
    }
}
