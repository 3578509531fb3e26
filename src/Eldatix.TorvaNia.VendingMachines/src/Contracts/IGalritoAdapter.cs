using Eldatix.TorvaNia.VendingMachines.Contracts;

namespace Eldatix.TorvaNia.VendingMachines.Contracts
{
    /// <summary>
    /// Provides essential methods GALRITO demo vending machine
    /// </summary>
    public interface IGalritoAdapter : IMachineAdapter
    {
        /// <summary>
        /// Declared only here. What happens on a null module array rests with each implementation.
        /// </summary>
        void UpdateConfiguration(string elevatroId, StorageModuleInfo[] storageModules);
    }
}
