namespace TorvaNia.VendingMachines.Adapters
{
    /// <summary>
    /// Outcome of waiting for the operator at the machine; None (0) when the wait gave no outcome.
    /// </summary>
    public enum ManipulationResultType
    {
        None,
        Confirmed,
        Canceled,
        Timeout
    }
}
