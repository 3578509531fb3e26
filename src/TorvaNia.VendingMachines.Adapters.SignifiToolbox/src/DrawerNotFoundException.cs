/*
 * Exception that carries only a message, catchable through its base SignifiToolboxException or
 * through InvalidOperationException.
 */
namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox
{
    internal class DrawerNotFoundException : SignifiToolboxException
    {
        public DrawerNotFoundException(string message)
            : base(message)
        {
        }
    }
}
