/*
 * Exception that carries only a message and can be caught as SignifiToolboxException or as
 * InvalidOperationException.
 */
namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox
{
    internal class CompartmentNotFoundException : SignifiToolboxException
    {
        public CompartmentNotFoundException(string message)
            : base(message)
        {
        }
    }
}
