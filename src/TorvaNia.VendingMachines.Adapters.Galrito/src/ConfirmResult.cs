namespace TorvaNia.VendingMachines.Adapters.Galrito
{
    /// <summary>
    /// How the wait for the operator at the opening ended.
    /// </summary>
    internal enum ConfirmResult
    {
        Confirmed,
        Canceled,
    }
}
