namespace Eldatix.TorvaNia.VendingMachines.Logging
{
    /// <summary>
    /// Optional extra log sink an adapter writes its steps to.
    /// </summary>
    public interface IVendingMachineLogger
    {
        void Info(string message);
    }
}
