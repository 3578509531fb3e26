namespace Eldatix.TorvaNia.VendingMachines.Contracts
{
    /// <summary>
    /// Provides essential methods for communication with Lantario Vending Machine
    /// </summary>
    public interface ILantarioAdapter : IMachineAdapter
    {
        /// <summary>
        /// Gets layout configuration
        /// </summary>
        /// <returns>Configuration package</returns>
        string GetLayoutConfiguration();
    }
}
