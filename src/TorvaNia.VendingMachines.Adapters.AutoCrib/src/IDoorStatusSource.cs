namespace TorvaNia.VendingMachines.Adapters.AutoCrib
{
    /// <summary>
    /// A machine whose door state can be read.
    /// </summary>
    public interface IDoorStatusSource
    {
        bool IsDoorClosed();
    }
}
