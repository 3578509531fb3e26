/*
 * Outcome of an unlock command; TryCommand compares Error against LEC.ErrorBusy.
 */
namespace TorvaNia.VendingMachines.Adapters.Lista
{
    internal class UnlockResult
    {
        public bool IsSucceeded { get; set; }
        public string Error { get; set; }
    }
}
